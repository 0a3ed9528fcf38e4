// Stand-in for Mono.Android (Xamarin.Android): the framework fragments Android.App uses (Fragment, DialogFragment, FragmentManager).
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	/// <summary>A framework fragment. The app only shows framework dialog fragments, so no transactions are kept.</summary>
	public class Fragment : Java.Lang.Object
	{
		public Fragment()
		{
		}

		public Activity Activity { get; internal set; }

		public Context Context => Activity;

		public string Tag { get; internal set; }

		public bool IsAdded { get; internal set; }

		public View View { get; internal set; }

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
	}

	/// <summary>A fragment shown as a dialog: Show builds the dialog from OnCreateDialog and OnCreateView.</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		private bool cancelable = true;

		public DialogFragment()
		{
		}

		public Dialog Dialog { get; private set; }

		public bool Cancelable
		{
			get => cancelable;
			set
			{
				cancelable = value;
				Dialog?.SetCancelable(value);
			}
		}

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public void Show(FragmentManager manager, string tag)
		{
			if (IsAdded)
				return;
			manager.Add(this, tag);
			// The dialog is built right here, inside Show, so Dialog is set as soon as Show
			// returns; on Android, show only commits a transaction, and the dialog is built later
			// when the fragment is created.
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			var view = OnCreateView(LayoutInflater.From(Activity), null, null);
			View = view;
			if (view != null)
			{
				Dialog.SetContentView(view);
			}
			Dialog.Show();
		}

		public void Dismiss()
		{
			Dialog?.Dismiss();
			Remove();
		}

		private void Remove()
		{
			if (!IsAdded)
				return;
			Activity?.FragmentManager.Removed(this);
			View = null;
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog) => Remove();
	}

	public class FragmentManager : Java.Lang.Object
	{
		private readonly Activity activity;
		private readonly List<Fragment> added = new List<Fragment>();

		internal FragmentManager(Activity activity)
		{
			this.activity = activity;
		}

		internal void Add(Fragment fragment, string tag)
		{
			fragment.Activity = activity;
			fragment.Tag = tag;
			fragment.IsAdded = true;
			added.Add(fragment);
		}

		internal void Removed(Fragment fragment)
		{
			fragment.IsAdded = false;
			added.Remove(fragment);
		}
	}
}
