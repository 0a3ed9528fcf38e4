// Stand-in for Mono.Android (Xamarin.Android): the framework fragments Android.App uses (Fragment, DialogFragment, FragmentManager).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	/// <summary>A framework fragment. The app only shows framework dialog fragments, so no transactions are kept.</summary>
	public class Fragment : Java.Lang.Object
	{
		public Fragment()
		{
		}

		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Activity Activity { get; internal set; }

		public Context Context => Activity;

		public Bundle Arguments { get; set; }

		public string Tag { get; internal set; }

		public bool IsAdded { get; internal set; }

		public View View { get; internal set; }

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}

	/// <summary>A fragment shown as a dialog: Show builds the dialog from OnCreateDialog and OnCreateView.</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		private bool cancelable = true;

		public DialogFragment()
		{
		}

		protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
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
			OnCreate(Arguments);
			Dialog = OnCreateDialog(null);
			Dialog.SetCancelable(cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			var view = OnCreateView(LayoutInflater.From(Activity), null, null);
			View = view;
			if (view != null)
			{
				Dialog.SetContentView(view);
				OnViewCreated(view, null);
			}
			Dialog.Show();
			OnResume();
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
			OnPause();
			if (View != null)
				OnDestroyView();
			OnDestroy();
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

		public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag);

		public IReadOnlyList<Fragment> Fragments => added.ToList();
	}
}
