/*
 * Base activity for portrait screens without a title bar that share a header layout. It sets the
 * header title and font sizes, wires the back arrow to the normal back behavior, and swaps the
 * header to a red "no internet" state while offline. OnResume subscribes to network status changes
 * and OnPause removes the handler, so only resumed screens update their header. The last drawable
 * passed to SetHeaderBackgroundColor is remembered and reapplied on resume and on each network
 * change. It also reports a screen view to analytics when ScreenName is set, and keeps EditText
 * touches from being taken by parent containers.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Serilog;
using Android.Views;
using Mellatra.Core;
using Acr.UserDialogs;
using Android.Runtime;
using Android.Widget;
using AS.Google.Analytics.Droid;
using Android.Content;
namespace Mellatra.Android
{
	[Activity(Label = "ScreenBase", WindowSoftInputMode = SoftInput.AdjustPan, ScreenOrientation=ScreenOrientation.Portrait)]
	public class ScreenBase : Activity, View.IOnTouchListener
	{
		private const string GoogleAnalyticsTrackingId = "YOUR_GOOGLE_ANALYTICS_TRACKING_ID";

		public ILogger _log;
		public ILogger Log
		{
			get
			{
				if (_log == null)
				{                    
					// The context name drops "Impl" from the runtime type name, e.g.
					// "LoginScreenImpl" becomes "LoginScreen"; the logger is created on first
					// access and then reused.
					var clazz = GetType().Name.Replace("Impl", "");
					_log = Serilog.Log.ForContext("ClazzName", clazz);
				}
				return _log;
			}          
		}

		public string ScreenName { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Window features must be requested before any content view is set, so subclasses call
			// SetContentView after base.OnCreate.
			RequestWindowFeature(WindowFeatures.NoTitle);
		}

		protected void SetHeaderTitle(int title)
		{
			var t = FindViewById<TextView> (Resource.Id.screenTitle);
			// A resource id of 0 clears the title instead of looking up a string.
			t.Text = title == 0 ? string.Empty : GetString (title);
			setBackButton ();
		}

		protected void SetHeaderTitle(string title)
		{
            FindViewById<TextView>(Resource.Id.screenTitle).Text = title;
			setBackButton ();
		}

        protected void SetHeaderSelected(bool select)
		{
			var t = FindViewById<TextView> (Resource.Id.screenTitle);
			if (select) {
                t.Selected = true;
			} else {
                t.Selected = false;
			}
		}

		protected void SetHeaderTitleFontSize(float fontSize)
		{
            FindViewById<TextView>(Resource.Id.screenTitle).SetTextSize(global::Android.Util.ComplexUnitType.Dip, fontSize);
		}

        protected void SetHeaderNoInternetTitleFontSize(float fontSize)
		{
            FindViewById<TextView>(Resource.Id.NetStatus).SetTextSize(global::Android.Util.ComplexUnitType.Dip, fontSize);
		}

		protected override void OnResume()
		{
			base.OnResume();
			NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChange;
            // -1 means no header drawable has been set yet; otherwise it is reapplied so the
            // offline state matches the connection on return.
            if (saveBkgColor != -1)
			{
                SetHeaderBackgroundColor(saveBkgColor);
			}
			if (ScreenName != null)
			{
                // Only screens that assigned ScreenName are tracked, and the current online state
                // is sent with the view.
                GoogleAnalyticsTracker.GetInstance(GoogleAnalyticsTrackingId, 10).TrackScreenView(ScreenName, AppGlobal.IsOnline());
			}
		}


		protected override void OnPause ()
		{
			base.OnPause ();
            NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChange;
		}

		#region SAVED COLOR
        private int saveBkgColor = -1;
		#endregion

		protected virtual void OnNetworkStatusChange(object sender, NetworkStatusChangedEventArgs e)
		{
            // Skips layouts without the status view and screens that never set a header drawable.
            if (FindViewById(Resource.Id.NetStatus) == null || saveBkgColor == -1) { return; }
			SetHeaderBackgroundColor(saveBkgColor,e);
		}


		protected override void OnDestroy()
		{
			base.OnDestroy();

            System.GC.Collect();

			GlobalHelper.HideKeyboard(this);
		}

		protected void setBackButton()
		{
			View go_back_arrow = FindViewById<ImageView> (Resource.Id.goBackArrow);
			// Removing first keeps repeated SetHeaderTitle calls from attaching the handler more
			// than once.
			go_back_arrow.Click -= OnGoBack;
			go_back_arrow.Click += OnGoBack;
		}

		protected void hideBackButton()
		{
			FindViewById<ImageView> (Resource.Id.goBackArrow).Visibility = ViewStates.Invisible;
		}

		protected void SetHeaderBackgroundColor(global::Android.Graphics.Color cl)
		{
            FindViewById<RelativeLayout>(Resource.Id.header).SetBackgroundColor(cl);
		}

        /// <summary>
        /// cl is a drawable resource id passed to SetBackgroundResource. With no event the live
        /// online state decides; otherwise the event's isConnect flag does.
        /// </summary>
        protected virtual void SetHeaderBackgroundColor(int cl, NetworkStatusChangedEventArgs connect= null)
		{
			saveBkgColor = cl;
			if ((connect == null ? AppGlobal.IsOnline() : connect.isConnect))
			{
                FindViewById(Resource.Id.NetStatus).Visibility = ViewStates.Gone;
				FindViewById<RelativeLayout>(Resource.Id.header).SetBackgroundResource(cl);
			}
			else
			{
				FindViewById<RelativeLayout>(Resource.Id.header).SetBackgroundResource(Resource.Drawable.header_gradient_red);
                FindViewById(Resource.Id.NetStatus).Visibility = ViewStates.Visible;
				FindViewById<TextView>(Resource.Id.NetStatus).Text = AppGlobal.Resources.GetString("no_internet", new Object[] { });
			}
		}
		
		void OnGoBack(object sender, EventArgs eventArgs)
		{
			OnBackPressed();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			GlobalHelper.HideKeyboard(this);
		}

        public bool OnTouch(View v, MotionEvent e)
		{
            // Exact type comparison, so subclasses of EditText are not matched.
            if (v.GetType() == typeof(global::Android.Widget.EditText))
			{
                // Parents may not intercept while the finger is down, so the field keeps the
                // gesture; on Up interception is allowed again. Returning false lets normal touch
                // handling continue.
                v.Parent.RequestDisallowInterceptTouchEvent(true);
				if ((e.Action & MotionEventActions.Mask) == MotionEventActions.Up)
				{
                    (v.Parent).RequestDisallowInterceptTouchEvent(false);
				}
			}
			return false;
		}
	}
}
