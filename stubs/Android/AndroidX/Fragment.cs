// Stand-in for Xamarin.AndroidX.Fragment: Fragment, DialogFragment, FragmentActivity, FragmentManager, FragmentTransaction, FragmentStatePagerAdapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidX.Fragment.App
{
	/// <summary>A part of an activity's screen, put in a container view by the fragment manager.</summary>
	public class Fragment : Java.Lang.Object
	{
		internal int State;

		public Fragment()
		{
		}

		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FragmentActivity Activity { get; internal set; }

		public Bundle Arguments { get; set; }

		/// <summary>The id of the container view it was added to (0 for none).</summary>
		public int Id { get; internal set; }

		public string Tag { get; internal set; }

		public bool IsAdded => Manager != null && !removing;

		public bool IsDetached { get; internal set; }

		public bool IsHidden { get; internal set; }

		public View View { get; internal set; }

		internal FragmentManager Manager { get; set; }

		internal bool removing;

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewStateRestored(Bundle savedInstanceState)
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

		public virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		/// <summary>Makes the fragment's view (in its container). DialogFragment puts it in its dialog instead.</summary>
		internal virtual void PerformCreateView(ViewGroup container)
		{
			var view = OnCreateView(LayoutInflater.From(Activity), container, null);
			View = view;
			if (view != null)
			{
				if (container != null)
				{
					if (view.Parent is ViewGroup p)
						p.RemoveView(view);
					container.AddView(view);
				}
				if (IsHidden)
					view.Visibility = ViewStates.Gone;
			}
			OnViewStateRestored(null);
		}

		internal virtual void PerformStart()
		{
		}

		internal virtual void PerformDestroyView()
		{
			OnDestroyView();
			if (View?.Parent is ViewGroup parent)
				parent.RemoveView(View);
			View = null;
		}

		public override string ToString() => GetType().Name + (Tag != null ? "{" + Tag + "}" : string.Empty);
	}

	/// <summary>A fragment shown in a dialog window (listed by the host while shown).</summary>
	public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
	{
		private bool cancelable = true;
		private bool dismissing;

		public DialogFragment()
		{
		}

		public Dialog Dialog { get; private set; }

		public bool ShowsDialog { get; set; } = true;

		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

		public void Dismiss()
		{
			if (dismissing)
				return;
			dismissing = true;
			if (Dialog != null && Dialog.IsShowing)
				Dialog.Dismiss();
			if (Manager != null && !removing)
				Manager.BeginTransaction().Remove(this).Commit();
		}

		public virtual void OnCancel(IDialogInterface dialog)
		{
		}

		public virtual void OnDismiss(IDialogInterface dialog)
		{
			if (!dismissing)
				Dismiss();
		}

		internal override void PerformCreateView(ViewGroup container)
		{
			if (!ShowsDialog)
			{
				base.PerformCreateView(container);
				return;
			}
			Dialog = OnCreateDialog(null);
			// The cancelable flag stays true here because this stub has no way to set it, while
			// AndroidX sets it from the Cancelable property.
			Dialog.SetCancelable(cancelable);
			Dialog.SetOnCancelListener(this);
			Dialog.SetOnDismissListener(this);
			var view = OnCreateView(LayoutInflater.From(Activity), null, null);
			View = view;
			if (view != null)
			{
				Dialog.SetContentView(view);
			}
			OnViewStateRestored(null);
		}

		internal override void PerformStart()
		{
			base.PerformStart();
			if (ShowsDialog && !dismissing)
				Dialog?.Show();
		}

		internal override void PerformDestroyView()
		{
			if (Dialog != null && Dialog.IsShowing)
			{
				dismissing = true;
				Dialog.Dismiss();
			}
			OnDestroyView();
			View = null;
			Dialog = null;
		}
	}

	/// <summary>An activity that hosts AndroidX fragments; Back pops the fragment back stack first.</summary>
	public class FragmentActivity : Activity
	{
		private FragmentManager supportFragmentManager;

		public FragmentActivity()
		{
		}

		protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FragmentManager SupportFragmentManager => supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this));

		internal override void DispatchFragmentState(int state) => SupportFragmentManager.MoveAll(state);

		public override void OnBackPressed()
		{
			if (SupportFragmentManager.PopBackStackImmediate())
				return;
			base.OnBackPressed();
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		internal const int Initializing = 0;
		internal const int Created = 1;
		internal const int ViewCreated = 2;
		internal const int Started = 3;
		internal const int Resumed = 4;

		private readonly FragmentActivity host;
		private readonly List<Fragment> added = new List<Fragment>();
		private readonly List<BackStackRecord> backStack = new List<BackStackRecord>();
		private readonly List<BackStackRecord> pending = new List<BackStackRecord>();
		private bool execQueued;
		private int hostState = Created;

		internal FragmentManager(FragmentActivity host)
		{
			this.host = host;
		}

		public IList<Fragment> Fragments => added.Where(f => !f.removing).ToList();

		public FragmentTransaction BeginTransaction() => new BackStackRecord(this);

		public Fragment FindFragmentById(int id) =>
			added.LastOrDefault(f => f.Id == id && !f.removing) ?? added.LastOrDefault(f => f.View != null && f.View.Id == id && !f.removing);

		internal void Enqueue(BackStackRecord record)
		{
			pending.Add(record);
			if (execQueued)
				return;
			execQueued = true;
			UiQueue.Post(() => ExecutePendingTransactions(), TimeSpan.Zero, this);
		}

		public bool ExecutePendingTransactions()
		{
			execQueued = false;
			bool any = false;
			while (pending.Count > 0)
			{
				var record = pending[0];
				pending.RemoveAt(0);
				record.Run();
				any = true;
			}
			return any;
		}

		internal void ExecuteNow(BackStackRecord record)
		{
			// This first runs every pending transaction, while AndroidX's CommitNow runs only this
			// one and, unlike here, throws if the transaction was added to the back stack.
			ExecutePendingTransactions();
			record.Run();
		}

		internal void PushBackStack(BackStackRecord record) => backStack.Add(record);

		public bool PopBackStackImmediate()
		{
			ExecutePendingTransactions();
			if (backStack.Count == 0)
				return false;
			var record = backStack[backStack.Count - 1];
			backStack.RemoveAt(backStack.Count - 1);
			record.Revert();
			return true;
		}

		// --- state changes ---

		internal void AddFragment(Fragment f, int containerId, string tag)
		{
			if (f.Manager != null && f.Manager != this)
				throw new InvalidOperationException("Fragment already added to another activity: " + f);
			if (added.Contains(f) && !f.removing)
				throw new InvalidOperationException("Fragment already added: " + f);
			added.Remove(f);
			f.removing = false;
			f.Manager = this;
			f.Activity = host;
			f.Id = containerId;
			if (tag != null)
				f.Tag = tag;
			added.Add(f);
			MoveTo(f, hostState);
		}

		internal void RemoveFragment(Fragment f)
		{
			if (!added.Contains(f))
				return;
			f.removing = true;
			MoveTo(f, Initializing);
			added.Remove(f);
			f.Manager = null;
		}

		internal void DetachFragment(Fragment f)
		{
			if (f.IsDetached)
				return;
			f.IsDetached = true;
			if (f.State > Created)
				MoveTo(f, Created);
		}

		internal void AttachFragment(Fragment f)
		{
			if (!f.IsDetached)
				return;
			f.IsDetached = false;
			MoveTo(f, hostState);
		}

		internal void SetHidden(Fragment f, bool hidden)
		{
			if (f.IsHidden == hidden)
				return;
			f.IsHidden = hidden;
			if (f.View != null)
				f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
		}

		internal void MoveAll(int state)
		{
			hostState = state;
			foreach (var f in added.ToList())
				MoveTo(f, state);
		}

		private void MoveTo(Fragment f, int target)
		{
			if (f.IsDetached && target > Created)
				target = Created;
			while (f.State < target)
			{
				switch (f.State)
				{
					case Initializing:
						// Null is passed as the saved state, while AndroidX passes the bundle kept
						// when the host was recreated.
						f.OnCreate(null);
						break;
					case Created:
						ViewGroup container = null;
						if (f.Id != 0)
						{
							container = host.FindViewById(f.Id) as ViewGroup
								?? throw new ArgumentException($"No view found for id 0x{f.Id:x8} ({ResourceTable.NameOf(f.Id) ?? "unknown"}) for fragment {f}");
						}
						f.PerformCreateView(container);
						break;
					case ViewCreated:
						// This stub has no OnStart callback, while AndroidX calls the fragment's
						// OnStart at this step and its OnStop on the way back down, which this
						// stub skips too.
						f.PerformStart();
						break;
					case Started:
						f.OnResume();
						break;
				}
				f.State++;
			}
			while (f.State > target)
			{
				switch (f.State)
				{
					case Resumed:
						f.OnPause();
						break;
					case ViewCreated:
						f.PerformDestroyView();
						break;
					case Created:
						f.OnDestroy();
						break;
				}
				f.State--;
			}
		}

		/// <summary>A fragment named by a layout's &lt;fragment&gt; element: created and added into its holder view.</summary>
		internal static void InflateFragmentTag(Context context, string className, ViewGroup holder, string tag)
		{
			if (!(context is FragmentActivity activity))
				throw new InflateException("<fragment> needs a FragmentActivity, not " + context?.GetType().Name);
			var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null)
				?? throw new InflateException("No fragment class " + className);
			// A holder with no id gets a generated one, while AndroidX throws unless the element
			// has an id, a tag, or a parent with an id.
			if (holder.Id == -1)
				holder.Id = View.GenerateViewId();
			var fragment = (Fragment)Activator.CreateInstance(type);
			// The add goes through Commit, so it runs on a later queue turn, while AndroidX adds a
			// layout fragment during inflation itself.
			activity.SupportFragmentManager.BeginTransaction().Add(holder.Id, fragment, tag).Commit();
		}
	}

	public abstract class FragmentTransaction : Java.Lang.Object
	{
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
		public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
		public abstract FragmentTransaction Remove(Fragment fragment);
		public abstract FragmentTransaction Detach(Fragment fragment);
		public abstract FragmentTransaction AddToBackStack(string name);
		public abstract int Commit();
		public abstract void CommitNow();
	}

	/// <summary>The operations of one transaction, kept so a back-stack pop can undo them.</summary>
	internal sealed class BackStackRecord : FragmentTransaction
	{
		private enum Cmd { Add, Remove, Detach, Attach, Show, Hide }

		private sealed class Op
		{
			public Cmd Cmd;
			public Fragment Fragment;
			public int Container;
			public string Tag;
		}

		private readonly FragmentManager manager;
		private readonly List<Op> ops = new List<Op>();
		private readonly List<Op> done = new List<Op>();
		private bool addToBackStack;
		private bool committed;
		private static int nextId;

		public BackStackRecord(FragmentManager manager)
		{
			this.manager = manager;
		}

		private FragmentTransaction Push(Cmd cmd, Fragment f, int container = 0, string tag = null)
		{
			if (committed)
				throw new InvalidOperationException("commit already called");
			ops.Add(new Op { Cmd = cmd, Fragment = f ?? throw new ArgumentNullException("fragment"), Container = container, Tag = tag });
			return this;
		}

		private static readonly Fragment ReplaceMarker = new Fragment();

		public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Push(Cmd.Add, fragment, containerViewId);
		public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Push(Cmd.Add, fragment, containerViewId, tag);

		public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

		public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			if (containerViewId == 0)
				throw new ArgumentException("Must use non-zero containerViewId");
			ops.Add(new Op { Cmd = Cmd.Remove, Fragment = ReplaceMarker, Container = containerViewId });
			return Push(Cmd.Add, fragment, containerViewId, tag);
		}

		public override FragmentTransaction Remove(Fragment fragment) => Push(Cmd.Remove, fragment);
		public override FragmentTransaction Detach(Fragment fragment) => Push(Cmd.Detach, fragment);

		public override FragmentTransaction AddToBackStack(string name)
		{
			addToBackStack = true;
			return this;
		}

		public override int Commit()
		{
			// No check for saved host state is made, while AndroidX throws IllegalStateException
			// when Commit comes after the host has saved its state.
			if (committed)
				throw new InvalidOperationException("commit already called");
			committed = true;
			manager.Enqueue(this);
			return addToBackStack ? ++nextId : -1;
		}

		public override void CommitNow()
		{
			if (committed)
				throw new InvalidOperationException("commit already called");
			committed = true;
			manager.ExecuteNow(this);
		}

		public void Run()
		{
			foreach (var op in ops)
			{
				switch (op.Cmd)
				{
					case Cmd.Add:
						manager.AddFragment(op.Fragment, op.Container, op.Tag);
						done.Add(op);
						break;
					case Cmd.Remove:
						var targets = op.Fragment == ReplaceMarker
							? manager.Fragments.Where(f => f.Id == op.Container).ToList()
							: new List<Fragment> { op.Fragment };
						foreach (var f in targets)
						{
							if (!f.IsAdded)
								continue;
							done.Add(new Op { Cmd = Cmd.Remove, Fragment = f, Container = f.Id, Tag = f.Tag });
							manager.RemoveFragment(f);
						}
						break;
					case Cmd.Detach:
						manager.DetachFragment(op.Fragment);
						done.Add(op);
						break;
					case Cmd.Attach:
						manager.AttachFragment(op.Fragment);
						done.Add(op);
						break;
					case Cmd.Show:
					case Cmd.Hide:
						manager.SetHidden(op.Fragment, op.Cmd == Cmd.Hide);
						done.Add(op);
						break;
				}
			}
			if (addToBackStack)
				manager.PushBackStack(this);
		}

		public void Revert()
		{
			for (int i = done.Count - 1; i >= 0; i--)
			{
				var op = done[i];
				switch (op.Cmd)
				{
					case Cmd.Add: manager.RemoveFragment(op.Fragment); break;
					case Cmd.Remove: manager.AddFragment(op.Fragment, op.Container, op.Tag); break;
					case Cmd.Detach: manager.AttachFragment(op.Fragment); break;
					case Cmd.Attach: manager.DetachFragment(op.Fragment); break;
					case Cmd.Show: manager.SetHidden(op.Fragment, true); break;
					case Cmd.Hide: manager.SetHidden(op.Fragment, false); break;
				}
			}
			done.Clear();
		}
	}

	/// <summary>Pages made of fragments; a page's fragment is added to the view pager when shown, removed when left.</summary>
	public abstract class FragmentStatePagerAdapter : PagerAdapter
	{
		private readonly FragmentManager fragmentManager;

		protected FragmentStatePagerAdapter(FragmentManager fm)
		{
			fragmentManager = fm;
		}

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			var fragment = GetItem(position);
			// A container with no id gets a generated one, while AndroidX throws
			// IllegalStateException saying the ViewPager needs a view id.
			if (container.Id == -1)
				container.Id = View.GenerateViewId();
			fragmentManager.BeginTransaction().Add(container.Id, fragment).CommitNow();
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			// The fragment's state is dropped on removal, while AndroidX saves it per position and
			// hands it back when that page is built again.
			if (@object is Fragment fragment && fragment.IsAdded)
				fragmentManager.BeginTransaction().Remove(fragment).CommitNow();
		}
	}
}
