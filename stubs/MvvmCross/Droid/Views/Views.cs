// Stand-in for MvvmCross 3 (Cirrious) Droid: views (MvxActivity, MvxFragmentActivity, MvxFragment).
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Droid.Views
{
	/// <summary>An Android view with a view model: ViewModel is the binding context's DataContext.</summary>
	public interface IMvxAndroidView : IMvxBindingContextOwner
	{
		object DataContext { get; set; }
		IMvxViewModel ViewModel { get; set; }
	}

	/// <summary>
	/// An activity with a view model. OnCreate (before the app's OnCreate body goes on) loads the view
	/// model of the intent's request, or the default request of the activity's view-model type, and sets
	/// ViewModel; setting ViewModel sets the binding context's DataContext and calls OnViewModelSet.
	/// SetContentView(int) inflates the layout with its bindings.
	/// </summary>
	public class MvxActivity : AndroidX.Fragment.App.FragmentActivity, IMvxAndroidView
	{
		public MvxActivity()
		{
			BindingContext = new MvxBindingContext();
		}

		protected MvxActivity(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			BindingContext = new MvxBindingContext();
		}

		public IMvxBindingContext BindingContext { get; set; }

		public object DataContext
		{
			get { return BindingContext.DataContext; }
			set { BindingContext.DataContext = value; }
		}

		public IMvxViewModel ViewModel
		{
			get { return DataContext as IMvxViewModel; }
			set
			{
				DataContext = value;
				OnViewModelSet();
			}
		}

		protected virtual void OnViewModelSet()
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			MvxAndroidViewHelper.LoadViewModel(this, Intent);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, global::Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			MvxAndroidViewHelper.ReportResult(requestCode, resultCode, data);
		}

		public override void SetContentView(int layoutResID)
		{
			var view = this.BindingInflate(layoutResID, null);
			SetContentView(view);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			BindingContext.ClearAllBindings();
		}
	}

	public class MvxIntentResultEventArgs : EventArgs
	{
		public MvxIntentResultEventArgs(int requestCode, Result resultCode, global::Android.Content.Intent data)
		{
			RequestCode = requestCode;
			ResultCode = resultCode;
			Data = data;
		}

		public int RequestCode { get; private set; }
		public Result ResultCode { get; private set; }
		public global::Android.Content.Intent Data { get; private set; }
	}

	/// <summary>Where Mvx activities report OnActivityResult.</summary>
	public interface IMvxIntentResultSink
	{
		void OnResult(MvxIntentResultEventArgs result);
	}

	/// <summary>Where platform tasks (the picture chooser) hear about activity results.</summary>
	public interface IMvxIntentResultSource
	{
		event EventHandler<MvxIntentResultEventArgs> Result;
	}

	public class MvxIntentResultSink : IMvxIntentResultSink, IMvxIntentResultSource
	{
		public event EventHandler<MvxIntentResultEventArgs> Result;

		public void OnResult(MvxIntentResultEventArgs result)
		{
			var handler = Result;
			if (handler != null)
				handler(this, result);
		}
	}

	internal static class MvxAndroidViewHelper
	{
		public static void ReportResult(int requestCode, Result resultCode, global::Android.Content.Intent data)
		{
			IMvxIntentResultSink sink;
			if (Mvx.TryResolve(out sink))
				sink.OnResult(new MvxIntentResultEventArgs(requestCode, resultCode, data));
		}

		/// <summary>Loads the view model for a newly created activity (unless one was set already).</summary>
		public static void LoadViewModel(IMvxAndroidView view, global::Android.Content.Intent intent)
		{
			if (view.ViewModel != null)
				return;
			IMvxAndroidViewsContainer container;
			if (!Mvx.TryResolve(out container))
			{
				Mvx.Warning("No views container registered; {0} gets no view model", view.GetType().Name);
				return;
			}
			var viewModel = container.Load(intent, null, container.GetViewModelType(view.GetType()));
			if (viewModel != null)
				view.ViewModel = viewModel;
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Fragging
{
	/// <summary>An AndroidX FragmentActivity with a view model: MvxActivity (here an AndroidX FragmentActivity too) under the name the fragment screens use.</summary>
	public class MvxFragmentActivity : Cirrious.MvvmCross.Droid.Views.MvxActivity
	{
		public MvxFragmentActivity()
		{
		}

		protected MvxFragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
	}
}

namespace Cirrious.MvvmCross.Droid.Fragging.Fragments
{
	/// <summary>
	/// An AndroidX fragment with a view model (set by its host). BindingInflate in OnCreateView binds the
	/// layout to it; the bindings are cleared when the fragment's view is destroyed.
	/// </summary>
	public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxAndroidView
	{
		public MvxFragment()
		{
			BindingContext = new MvxBindingContext();
		}

		protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			BindingContext = new MvxBindingContext();
		}

		public IMvxBindingContext BindingContext { get; set; }

		public object DataContext
		{
			get { return BindingContext.DataContext; }
			set { BindingContext.DataContext = value; }
		}

		public IMvxViewModel ViewModel
		{
			get { return DataContext as IMvxViewModel; }
			set
			{
				DataContext = value;
				OnViewModelSet();
			}
		}

		protected virtual void OnViewModelSet()
		{
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			BindingContext.ClearAllBindings();
		}
	}
}
