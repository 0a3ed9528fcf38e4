/*
 * Static extension helpers shared by the activities. They cover JSON and enum round-trips through
 * Bundle and Intent extras, progress and alert dialogs, error reporting, and choosing the create
 * and overview screens from the user's feature flags. They also cover fragment transactions,
 * sliding-menu control, list sizing and runtime permissions. One progress dialog and the last
 * error dialog are kept in static fields, so StartLoading and StopLoading pair up across
 * activities. DataBindAsync ties these together: it shows the loading dialog, waits for a task,
 * and then, on the UI thread, passes the result on or reports the error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;

using Mellatra.Core;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Newtonsoft.Json;
using SlidingMenuSharp;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Log = Serilog.Log;
using LogContext = Serilog.Context.LogContext;
using Mellatra.Android.Activities.Base;
using Mellatra.Android.Activities.Create;
using Android.Graphics;
using Mellatra.Android.Activities.Inspections.Create;
using Mellatra.Android.Activities.Overview;
using Mellatra.Android.Activities.Inspections.Overview;

namespace Mellatra.Android
{
	public static class UiHelper
	{
		/// <summary>
		/// The single progress dialog on screen; null means none is showing. Created only by
		/// StartLoading and cleared only by StopLoading.
		/// </summary>
		private static ProgressDialog currentProgressDialog;
		/// <summary>
		/// The last error dialog created by NotifyError or NotifyErrorWithOption. It is reset to
		/// null when one of its buttons is pressed.
		/// </summary>
		private static AlertDialog currentAlertDialog;
		/// <summary>
		/// Explicit override for CurrentActivity. While it is null, the top activity is resolved
		/// through Mvx.
		/// </summary>
		private static Activity _currentActivity;

		/// <summary>
		/// Example: true gives Visible. False gives Gone by default, or Invisible, which keeps the
		/// view's space in the layout, when gone is false.
		/// </summary>
		public static ViewStates ToVisibility(this bool boolean, bool gone = true)
		{
			if (boolean)
				return ViewStates.Visible;

			return (gone) ? ViewStates.Gone : ViewStates.Invisible;
		}

		/// <summary>
		/// Stores the object as compact JSON under the key and returns the same bundle so calls can
		/// be chained. GetObject reads it back.
		/// </summary>
		public static Bundle PutObject (this Bundle bundle, string key, object obj)
		{
			bundle.PutString (key, JsonConvert.SerializeObject (obj, Formatting.None));
            return bundle;
        }

		/// <summary>
		/// When IsEmpty reports the stored string empty, the result is null rather than a
		/// deserialized object.
		/// </summary>
		public static T GetObject <T> (this Bundle bundle, string key) where T : class
		{
			var objStr = bundle.GetString (key);
			return !objStr.IsEmpty () ? JsonConvert.DeserializeObject<T> (objStr) : default(T);
		}

		/// <summary>
		/// Stores the enum member's name. GetEnum parses it back with Enum.Parse, which throws if
		/// the key is absent or the name is not a member of T.
		/// </summary>
		public static Bundle PutEnum (this Bundle bundle, string key, Enum @enum)
		{
			bundle.PutString (key, @enum.ToString ());
            return bundle;
        }

		public static T GetEnum<T>(this Bundle bundle, string key)
		{
			return (T)Enum.Parse(typeof(T), bundle.GetString(key));
		}

		public static void PutExtraObject (this Intent intent, string key, object obj)
		{
			intent.PutExtra (key, JsonConvert.SerializeObject (obj, Formatting.None));
		}

		/// <summary>
		/// Returns default(T) when the extra is empty: null for reference types and zero for
		/// numbers.
		/// </summary>
		public static T GetExtraObject <T> (this Intent intent, string key)
		{
			var objStr = intent.GetStringExtra (key);
			var value = default(T);
			if (!objStr.IsEmpty ())
				value = JsonConvert.DeserializeObject<T> (objStr);
			return value;
		}

		/// <summary>
		/// Reads what PutExtraEnum wrote. Enum.Parse throws when the extra is missing or is not a
		/// member name of T.
		/// </summary>
		public static T GetEnumExtra <T> (this Intent intent, string key)
		{
			return (T)Enum.Parse(typeof(T), intent.GetStringExtra(key));
		}

		public static void PutExtraEnum (this Intent intent, string key, Enum value)
		{
			intent.PutExtra (key, value.ToString ());
		}

		/// <summary>
		/// An empty message falls back to the localized "Loading" text. The null check runs on the
		/// UI thread, so a second call while a dialog is showing does nothing and keeps the first
		/// message.
		/// </summary>
		public static void StartLoading(this Activity context, string message)
		{
			if (string.IsNullOrEmpty(message)) {
				message = Core.AppGlobal.Resources.GetString("Loading");
			}

			context.SyncUI(() => {
				if (currentProgressDialog != null)
					return;
				// The dialog is not cancelable, so it stays on screen until StopLoading dismisses
				// it.
				currentProgressDialog = new ProgressDialog(context, Resource.Style.StyledProgressDialog);
				currentProgressDialog.SetCancelable(false);
				currentProgressDialog.SetIndeterminateDrawable(context.Resources.GetDrawable(Resource.Drawable.loading_spinner));
				currentProgressDialog.Indeterminate = true;
				currentProgressDialog.SetMessage(message ?? string.Empty);
				currentProgressDialog.Show();
			});
		}

		/// <summary>
		/// The early check avoids posting UI work when nothing is showing. The field is cleared
		/// after dismissal so the next StartLoading can create a new dialog.
		/// </summary>
		public static void StopLoading(this Activity context)
		{
			if (currentProgressDialog == null)
				return;

			context.SyncUI(() => {
				currentProgressDialog.Dismiss();
				currentProgressDialog.Dispose();
				currentProgressDialog = null;
			});
		}

		/// <summary>
		/// An empty title, ok text or cancel text falls back to a localized default. The dialog
		/// cannot be dismissed without pressing a button. okAction is always invoked, while
		/// cancelAction may be left out.
		/// </summary>
		public static void Confirm(this Context context, string message, Action okAction, Action cancelAction = null, string okText = null, string cancelText = null, string title = null)
		{
			if(string.IsNullOrEmpty(title))
			{
				title = Core.AppGlobal.Resources.GetString("Confirmation_Required");
			}

			if (string.IsNullOrEmpty(cancelText)) {
				cancelText = Core.AppGlobal.Resources.GetString("No");
			}

			if (string.IsNullOrEmpty(okText)) {
				okText = Core.AppGlobal.Resources.GetString("Yes");
			}

			new AlertDialog.Builder(context)
				.SetTitle(title)
				.SetIcon(global::Android.Resource.Drawable.IcDialogAlert)
				.SetMessage(message)
				.SetCancelable(false)
				.SetPositiveButton(okText, (s, e) => {
					okAction();
				})
				.SetNegativeButton(cancelText, (s, e) => {
					if (cancelAction != null)
						cancelAction();
				}).Show();
		}

		/// <summary>
		/// Single-button alert with the localized confirmation title. The OK button runs okAction,
		/// which is invoked without a null check.
		/// </summary>
		public static void Ok(this Context context, string message, Action okAction)
		{
			new AlertDialog.Builder(context)
				.SetTitle(Core.AppGlobal.Resources.GetString("Confirmation_Required"))
				.SetCancelable(false)
				.SetIcon(global::Android.Resource.Drawable.IcDialogAlert)
				.SetMessage(message)
				.SetPositiveButton(Core.AppGlobal.Resources.GetString("OK"), (s, e) => {
					okAction();
				}).Show();
		}

		/// <summary>
		/// Same as the overload above, but the caller chooses the title.
		/// </summary>
		public static void Ok(this Context context, string title, string message, Action okAction)
		{
			new AlertDialog.Builder(context)
				.SetTitle(title)
				.SetCancelable(false)
				.SetIcon(global::Android.Resource.Drawable.IcDialogAlert)
				.SetMessage(message)
				.SetPositiveButton(Core.AppGlobal.Resources.GetString("OK"), (s, e) => {
					okAction();
				}).Show();
		}

		/// <summary>
		/// The title is set only when one is given. The OK button dismisses the dialog passed to
		/// its handler as sender.
		/// </summary>
		public static void ShowMessage(this Context context, string message, string title = null)
		{
            var builder = new AlertDialog.Builder(context);

            builder.SetMessage(message)
                .SetPositiveButton(global::Android.Resource.String.Ok, (s, e) => ((AlertDialog)s).Dismiss());

            if (title != null)
                builder.SetTitle(title);

            builder.Show();
		}

		/// <summary>
		/// The continuation runs on the task scheduler rather than the UI thread, so all handling
		/// is posted through SyncUI. On a faulted task, the loading dialog stops before the error
		/// is shown. Otherwise it stops in the finally block, after success returns or throws.
		/// Exceptions thrown by success are reported the same way as task faults.
		/// </summary>
		public static void DataBindAsync <T> (this Activity context, Task<T> task, Action<T> success, bool showLoading = true, string loadingMessage = null, Action onError = null)
		{
			if(string.IsNullOrEmpty(loadingMessage))
			{
				loadingMessage = Core.AppGlobal.Resources.GetString("Loading");
			}

			if(showLoading) context.StartLoading(loadingMessage);

			task.ContinueWith((x) =>
			{
				context.SyncUI(() => {
					// Reading Result on a faulted task would rethrow, so faults are handled first.
					// A cancelled task is not faulted: its Result throws inside the try, and the
					// catch reports it.
					if(x.IsFaulted)
					{
						if(showLoading) context.StopLoading();

						context.NotifyAppError(x.Exception, onError);

						return;
					}

					try
					{
						success (x.Result);
					}
					catch (Exception ex)
					{
						context.NotifyAppError (ex, onError);
					}
					finally {
						if(showLoading) context.StopLoading();
					}
				});

			});
		}

		/// <summary>
		/// The title is the localized "Error" in upper case. onClose runs after the dialog is
		/// dismissed and the static reference is cleared.
		/// </summary>
		public static void NotifyError (this Context context, string message, Action onClose = null)
		{
            var builder = new AlertDialog.Builder(context);

            currentAlertDialog = builder
                .SetTitle(Core.AppGlobal.Resources.GetString("Error").ToUpper())
				.SetMessage(message)
				.SetNeutralButton(Core.AppGlobal.Resources.GetString("OK"), (sender, args) => {
					((AlertDialog)sender).Dismiss();
					currentAlertDialog = null;

					if (onClose != null)
						onClose();
				}).Create ();

			currentAlertDialog.Show ();
		}

		/// <summary>
		/// Adds a negative button whose label defaults to the literal "Cancel". Each button
		/// dismisses the dialog and clears currentAlertDialog before running its own callback.
		/// </summary>
		public static void NotifyErrorWithOption(this Context context, string message, Action onClose = null, 
		                                         string optionButtonTitle = "Cancel", Action onOptionButton = null)
		{
			var builder = new AlertDialog.Builder(context);

			currentAlertDialog = builder
				.SetTitle(Core.AppGlobal.Resources.GetString("Error").ToUpper())
				.SetMessage(message)
				.SetNeutralButton(Core.AppGlobal.Resources.GetString("OK"), (sender, args) => {
					((AlertDialog)sender).Dismiss();
					currentAlertDialog = null;

					if (onClose != null)
						onClose();
				})
				.SetNegativeButton(optionButtonTitle, (sender, args) => {
					((AlertDialog)sender).Dismiss();
					currentAlertDialog = null;

					if (onOptionButton != null)
						onOptionButton();
				}).Create ();

			currentAlertDialog.Show ();
		}

		/// <summary>
		/// Casts to Activity, so a context that is not an Activity throws InvalidCastException.
		/// </summary>
		public static void SyncUI (this Context context, Action action)
		{
			((Activity)context).RunOnUiThread (action);
		}

		/// <summary>
		/// GetBaseException unwraps to the innermost exception, so an AggregateException from a
		/// faulted task logs its root cause. ClazzName applies only to entries written inside the
		/// using block. The user sees a generic localized message, not the exception text.
		/// </summary>
		public static void NotifyAppError (this Context context, Exception ex, Action onClose = null)
		{
			using (LogContext.PushProperty ("ClazzName", context.GetType ().Name)) {
				Log.Error (ex.GetBaseException (), "Application Error");
			}

			context.NotifyError (Core.AppGlobal.Resources.GetString ("Application_Error_Contact_Support"), onClose);
		}

		/// <summary>
		/// After OK, the current activity finishes and Home starts with ClearTop. ClearTop removes
		/// activities stacked above an existing Home instance.
		/// </summary>
		public static void NotifyOffline (this Context context, string offlineMessage)
		{
			var activity = (Activity)context;
			Ok(activity, offlineMessage, () => {
				activity.Finish();
				var intent = new Intent(activity, typeof(Home));
				intent.AddFlags(ActivityFlags.ClearTop);
				activity.StartActivity(intent);
			});
		}

		/// <summary>
		/// Does nothing when the activity is already finishing. Otherwise it works like the
		/// overload above, with a title.
		/// </summary>
		public static void NotifyOffline(this Context context, string offlineTitle, string offlineMessage)
		{
			if (((Activity)context).IsFinishing)
				return;

			var activity = (Activity)context;
			Ok(activity, offlineTitle, offlineMessage, () => {
				activity.Finish();
				var intent = new Intent(activity, typeof(Home));
				intent.AddFlags(ActivityFlags.ClearTop);
				activity.StartActivity(intent);
			});
		}

		/// <summary>
		/// Each enabled create feature counts as 1. A total above 1 sends the user to CreateList.
		/// Otherwise the first enabled feature decides, in the order PM, TR, communication
		/// criteria, inspection, and null means none is enabled. Example: ShowPM false and ShowTR
		/// true, with the others off, sums to 1 and returns Create.
		/// </summary>
		public static System.Type CreateScreenToShow ()
		{
			var shouldShowPreventativeMaintenance = Convert.ToInt32 (AppGlobal.User.ShowPM);
			var shouldShowThermostatRepair = Convert.ToInt32 (AppGlobal.User.ShowTR);
			// Communication criteria need NotificationPermission 3 or higher here, while the
			// overview below accepts 1 or higher. Inspections need CanViewInspections 2 or higher
			// in both.
			var shouldShowCommunicationCriteria = Convert.ToInt32 (AppGlobal.User.ShowEmergencySection && ((int)AppGlobal.User.NotificationPermission >= 3));
			var shouldShowInspection = Convert.ToInt32 (AppGlobal.User.IsAvailablePI && AppGlobal.User.ShowPI && ((int)AppGlobal.User.CanViewInspections >= 2));

			if (shouldShowPreventativeMaintenance + shouldShowThermostatRepair + shouldShowCommunicationCriteria + shouldShowInspection > 1)
				return typeof(CreateList);

			if (AppGlobal.User.ShowPM)
				return typeof(CreateOnDemandWo);

			if (AppGlobal.User.ShowTR)
				return typeof(Create);

			if (Convert.ToBoolean (shouldShowCommunicationCriteria)) {
				// Sets the shared static MainFrame.FrameFragment as a side effect before returning
				// the MainFrame type.
				MainFrame.FrameFragment = MainFrameFragment.CommunicationCriteria;
				return typeof(MainFrame);
			}

			if (Convert.ToBoolean(shouldShowInspection))
				return typeof(CreateOnDemandInspection);
			
			return null;
		}

		/// <summary>
		/// Same counting rule as CreateScreenToShow, over three features, with PM not counted.
		/// Example: ShowEmergencySection true with NotificationPermission 1, plus ShowTR true, sums
		/// to 2 and returns OverviewList. ShowTR alone returns Overview.
		/// </summary>
		public static System.Type OverviewScreenToShow ()
		{
			var shouldShowCommunicationList = Convert.ToInt32 (AppGlobal.User.ShowEmergencySection && ((int)AppGlobal.User.NotificationPermission >= 1));
			var shouldShowInspections = Convert.ToInt32 (AppGlobal.User.IsAvailablePI && AppGlobal.User.ShowPI && ((int)AppGlobal.User.CanViewInspections >= 2));
			var shouldShowThermostatRepair = Convert.ToInt32(AppGlobal.User.ShowTR);

			if (shouldShowCommunicationList + shouldShowInspections + shouldShowThermostatRepair > 1)
				return typeof (OverviewList);

			if (Convert.ToBoolean(shouldShowThermostatRepair))
				return typeof (Overview);

			if (Convert.ToBoolean (shouldShowCommunicationList)) {
				MainFrame.FrameFragment = MainFrameFragment.CommunicationList;
				return typeof(MainFrame);
			}

			if(Convert.ToBoolean(shouldShowInspections))
				return typeof (Activities.Inspections.Overview.PendingRequiresCorrectionTask);
						
			return null;
		}

		/// <summary>
		/// Replaces whatever the container holds and commits in one transaction. When requested,
		/// the back stack entry has no name.
		/// </summary>
		public static void ReplaceFragment(this FragmentManager fragmentManager, int resourceId, Fragment fragment, bool addToBackStack = false)
		{
			using (var transaction = fragmentManager.BeginTransaction())
			{
				transaction.Replace(resourceId, fragment);
				if (addToBackStack)
					transaction.AddToBackStack(null);
				transaction.Commit();
			}
		}

		public static void RemoveFragment(this FragmentManager fragmentManager, Fragment fragment)
		{
			using (var transaction = fragmentManager.BeginTransaction())
			{
				transaction.Remove(fragment);
				transaction.Commit();
			}
		}

		/// <summary>
		/// Unlike Remove, Detach keeps the fragment in the manager and only tears down its view
		/// hierarchy.
		/// </summary>
		public static void DetachFragment(this FragmentManager fragmentManager, Fragment fragment) {
			using (var transaction = fragmentManager.BeginTransaction()) {
				transaction.Detach(fragment);
				transaction.Commit();
			}
		}

		/// <summary>
		/// An explicitly set activity takes precedence. Setting it back to null returns to the top
		/// activity resolved through Mvx.
		/// </summary>
		public static Activity CurrentActivity {
			get{ 
				return _currentActivity ?? Mvx.Resolve<IMvxAndroidCurrentTopActivity> ().Activity;
			}
			set{
				_currentActivity = value;
			}
		}

		/// <summary>
		/// Null-safe menu helpers. Show and Hide act only when the menu is in the other state, and
		/// all three animate the change.
		/// </summary>
		public static void Show(this SlidingMenu menu)
		{
			if (menu == null) return;
			if(!menu.IsMenuShowing)
				menu.ShowMenu(true);
		}

		public static void Hide(this SlidingMenu menu)
		{
			if (menu == null) return;
			if (menu.IsMenuShowing)
				menu.ShowContent(true);
		}

		public static void TryToggle(this SlidingMenu menu)
		{
			if (menu == null) return;
			menu.Toggle(true);
		}

		/// <summary>
		/// Builds each row fresh, with no recycled view, and measures it with unspecified specs to
		/// get its natural height. It sums the heights, adds one divider between each pair of rows
		/// and sets the total as the list's height. Example: three rows of 40 px with 2 px dividers
		/// give 120 + 2 * 2 = 124.
		/// </summary>
		public static void BaseHeightOnChildren(this ListView listView)
		{
			if (listView.Adapter == null) return;
			int desiredWidth = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
			int totalHeight = 0;
			for(int i = 0; i < listView.Adapter.Count; i++)
			{
				var listItem = listView.Adapter.GetView(i, null, listView);
				listItem.Measure(desiredWidth, View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
				totalHeight += listItem.MeasuredHeight;
			}
			listView.LayoutParameters.Height = totalHeight + (listView.DividerHeight * (listView.Adapter.Count - 1));
			listView.RequestLayout();
		}

		public static void SetErrorMode(this TextView textView)
		{
			textView.SetTextColor(Color.Red);
		}

		public static void ResetErrorMode(this TextView textView)
		{
			textView.SetTextColor(Color.Black);
		}

		/// <summary>
		/// Requests only the permissions not yet granted. Granted means all were already held.
		/// Denied is returned as soon as the request is launched, and the user's answer arrives
		/// later in the activity's permission result callback under requestCode.
		/// </summary>
		public static global::Android.Content.PM.Permission RequestAppPermissions(this Activity activity, string[] requestedPermissions, int requestCode, string reason = null, string confirmAction = null)
		{
			// Find the permissions which are not granted
			var permissionsNotGranted = requestedPermissions.ToList().FindAll(p => ContextCompat.CheckSelfPermission(activity, p) != global::Android.Content.PM.Permission.Granted);
			if(!permissionsNotGranted.Any())
			{
				return global::Android.Content.PM.Permission.Granted;
			}

			// Trigger android permission
			ActivityCompat.RequestPermissions(activity, permissionsNotGranted.ToArray(), requestCode);

			return global::Android.Content.PM.Permission.Denied;
		}

		/// <summary>
		/// Builds an intent for this app's page in the system settings. The negative button opens
		/// that page, and the neutral button only closes the dialog. When finishActivity is true,
		/// both buttons run finishAction, if one is given, and then finish the activity. The
		/// settings button starts the intent after that.
		/// </summary>
		public static void ShowPermissionsError(this Activity activity, string message, string title = null, string okButton = null, string settingsButton = null, bool finishActivity = true, Action finishAction = null)
		{
			var intent = new Intent();
			intent.SetAction(global::Android.Provider.Settings.ActionApplicationDetailsSettings);
			intent.SetData(global::Android.Net.Uri.FromParts("package", activity.PackageName, null));
			// These flags start the settings screen in its own task, keep it out of the history
			// once the user leaves it, and leave it out of the recents list.
			intent.AddFlags(ActivityFlags.NewTask);
			intent.AddFlags(ActivityFlags.NoHistory);
			intent.AddFlags(ActivityFlags.ExcludeFromRecents);

			AlertDialog.Builder builder = new AlertDialog.Builder(activity);

			title = title ?? Core.AppGlobal.Resources.GetString("permission_denied");
			builder.SetTitle(title);
			builder.SetMessage(message);

			settingsButton = settingsButton ?? Core.AppGlobal.Resources.GetString("open_settings");
			builder.SetNegativeButton(settingsButton, (sender, e) => 
			{
				if (finishActivity)
				{
					if (finishAction != null)
					{
						finishAction();
					}

					activity.Finish();
				}

				activity.StartActivity(intent);
			});

			okButton = okButton ?? Core.AppGlobal.Resources.GetString("OK");
			builder.SetNeutralButton(okButton, (sender, e) =>
			{
				if (finishActivity)
				{
					if (finishAction != null)
					{
						finishAction();
					}
					
					activity.Finish();
				}
			});

			var dialog = builder.Create();
			dialog.Show();
		}
	}
}
