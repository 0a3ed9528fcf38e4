// Stand-in for Mono.Android (Xamarin.Android): Android.App.Activity (lifecycle driven by the activity stack, content view, results, dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>A screen. Created and driven by the activity stack (<see cref="ActivityTasks"/>), on the UI queue.</summary>
	public class Activity : ContextThemeWrapper, IFocusOwner
	{
		private FrameLayout decor;
		private Window window;
		private readonly Dictionary<int, Dialog> managedDialogs = new Dictionary<int, Dialog>();
		internal readonly List<(int RequestCode, Result ResultCode, Intent Data)> pendingResults = new List<(int, Result, Intent)>();

		public Activity()
		{
		}

		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// --- state kept by the activity stack ---

		internal bool Created;
		internal bool Started;
		internal bool Resumed;
		internal Activity ResultTo;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;

		public Intent Intent { get; set; }

		public bool IsFinishing { get; internal set; }

		public bool IsDestroyed { get; internal set; }

		/// <summary>True between OnResume and OnPause.</summary>
		public bool IsResumed => Resumed;

		// --- window and content ---

		/// <summary>The window's root view; the content view is its child.</summary>
		internal FrameLayout Decor
		{
			get
			{
				if (decor == null)
				{
					decor = new FrameLayout(this) { Id = Android.Resource.Id.Content, WindowOwner = this };
					decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				}
				return decor;
			}
		}

		/// <summary>The window's root view, with the content view inside (what the screen shows).</summary>
		public View ContentRoot => Decor;

		public Window Window => window ?? (window = new Window(() => Decor));

		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		View IFocusOwner.FocusedView { get; set; }

		public View CurrentFocus => ((IFocusOwner)this).FocusedView;

		public bool RequestWindowFeature(WindowFeatures featureId) => true;

		public virtual void SetContentView(int layoutResID)
		{
			Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, Decor, true);
		}

		public virtual void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			Decor.AddView(view, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
		}

		public View FindViewById(int id) => Decor.FindViewById(id);

		public T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);

		public void RunOnUiThread(Action action)
		{
			if (UiQueue.IsUiThread)
				action();
			else
				UiQueue.Post(action, TimeSpan.Zero, this);
		}

		// --- lifecycle (overridden by the app) ---

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		// The stack calls these; each runs the app's override.
		internal void PerformCreate(Bundle state) { OnCreate(state); Created = true; DispatchFragmentState(1); }
		internal void PerformStart() { Started = true; DispatchFragmentState(3); }
		internal void PerformResume() { OnResume(); Resumed = true; DispatchFragmentState(4); }
		internal void PerformPause() { Resumed = false; DispatchFragmentState(3); OnPause(); }
		internal void PerformStop() { Started = false; DispatchFragmentState(2); }
		internal void PerformDestroy() { IsDestroyed = true; DispatchFragmentState(0); OnDestroy(); }

		/// <summary>Moves hosted fragments to a state (0 none, 1 created, 2 view created, 3 started, 4 resumed).</summary>
		internal virtual void DispatchFragmentState(int state)
		{
		}
		internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
		internal void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] results) => OnRequestPermissionsResult(requestCode, permissions, results);
		internal void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);

		// --- keys and menus ---

		public virtual void OnBackPressed() => Finish();

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		// --- navigation ---

		public void StartActivityForResult(Intent intent, int requestCode) => ActivityTasks.Start(this, intent, requestCode);

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		/// <summary>Finishes the activity: it is destroyed on the UI queue and the one below it resumes.</summary>
		public virtual void Finish()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			UiQueue.Post(() => ActivityTasks.Destroy(this), TimeSpan.Zero, this);
		}

		// --- permissions ---

		public void RequestPermissions(string[] permissions, int requestCode) => StandInHost.RequestPermissions(this, permissions, requestCode);

		// --- managed dialogs ---

		protected virtual Dialog OnCreateDialog(int id) => null;

		protected virtual void OnPrepareDialog(int id, Dialog dialog, Bundle args)
		{
		}

		public void ShowDialog(int id)
		{
			if (!managedDialogs.TryGetValue(id, out var dialog))
			{
				dialog = OnCreateDialog(id);
				if (dialog == null)
					throw new ArgumentException("Activity#OnCreateDialog did not create a dialog for id " + id);
				managedDialogs[id] = dialog;
			}
			OnPrepareDialog(id, dialog, null);
			dialog.Show();
		}

		/// <summary>The framework fragment manager (used for framework dialog fragments).</summary>
		public FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

		private FragmentManager fragmentManager;

		public override string ToString() => GetType().Name;
	}

	/// <summary>The framework action bar; the app hides titles and uses its own bars, so it has no members here.</summary>
	public abstract class ActionBar : Java.Lang.Object
	{
	}
}
