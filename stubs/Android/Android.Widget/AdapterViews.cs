// Stand-in for Mono.Android (Xamarin.Android): Android.Widget adapter views (ListView, Spinner): rows are built from the adapter on the UI queue.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	/// <summary>
	/// A view whose children are rows made by its adapter. Setting the adapter (which clears the rows) or a data change queues a layout
	/// pass on the UI queue (as Android does); <see cref="RefreshRows"/> runs it at once.
	/// </summary>
	public abstract class AdapterView : ViewGroup
	{
		public const int InvalidPosition = -1;
		public const long InvalidRowId = long.MinValue;

		/// <summary>Rows are built for at most this many items.</summary>
		public const int MaxRows = 500;

		private IAdapter adapter;
		private readonly Observer observer;
		private View emptyView;
		private bool layoutQueued;

		protected AdapterView(Context context) : base(context)
		{
			observer = new Observer(this);
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			observer = new Observer(this);
		}

		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			observer = new Observer(this);
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			observer = new Observer(this);
		}

		private sealed class Observer : DataSetObserver
		{
			private readonly AdapterView owner;

			public Observer(AdapterView owner)
			{
				this.owner = owner;
			}

			public override void OnChanged() => owner.DataChanged();
		}

		/// <summary>The adapter, whatever its interface.</summary>
		public IAdapter RawAdapter
		{
			get => adapter;
			protected set
			{
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				adapter?.RegisterDataSetObserver(observer);
				RemoveAllViews();
				AdapterChanged();
				RequestRows();
			}
		}

		internal virtual void AdapterChanged()
		{
		}

		internal virtual void DataChanged() => RequestRows();

		public int Count => adapter?.Count ?? 0;

		public View EmptyView
		{
			get => emptyView;
			set
			{
				emptyView = value;
				UpdateEmptyStatus();
			}
		}

		private void UpdateEmptyStatus()
		{
			if (emptyView == null)
				return;
			bool empty = adapter == null || adapter.IsEmpty;
			emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		// --- selection ---

		public int SelectedItemPosition { get; private protected set; } = InvalidPosition;

		public virtual long SelectedItemId => GetItemIdAtPosition(SelectedItemPosition);

		public Java.Lang.Object SelectedItem => GetItemAtPosition(SelectedItemPosition);

		public virtual View SelectedView => null;

		public abstract void SetSelection(int position);

		public Java.Lang.Object GetItemAtPosition(int position) =>
			adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);

		public long GetItemIdAtPosition(int position) =>
			adapter == null || position < 0 || position >= adapter.Count ? InvalidRowId : adapter.GetItemId(position);

		/// <summary>The row the list is scrolled to (the first one on top).</summary>
		public int FirstVisiblePosition { get; private protected set; }

		// --- events ---

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public class NothingSelectedEventArgs : EventArgs
		{
			public NothingSelectedEventArgs(AdapterView parent)
			{
				Parent = parent;
			}

			public AdapterView Parent { get; }
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public event EventHandler<NothingSelectedEventArgs> NothingSelected;

		/// <summary>A tap on a row: raises ItemClick. Returns false when nothing listens.</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, id));
			return true;
		}

		internal void RaiseItemSelected(View view, int position)
		{
			if (position == InvalidPosition)
				NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
			else
				ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, GetItemIdAtPosition(position)));
		}

		// --- rows ---

		internal void RequestRows()
		{
			if (layoutQueued)
				return;
			layoutQueued = true;
			UiQueue.Post(() =>
			{
				if (layoutQueued)
					RefreshRows();
			}, TimeSpan.Zero, this);
		}

		/// <summary>Rebuilds the rows from the adapter now (the host calls it before showing or picking rows).</summary>
		public void RefreshRows()
		{
			layoutQueued = false;
			LayoutRows();
			UpdateEmptyStatus();
		}

		internal abstract void LayoutRows();

		/// <summary>Rebuilds the children as rows first..first+count-1, offering the old rows for reuse.</summary>
		internal void BuildRows(int first, int count, Func<int, View, View> make)
		{
			var old = new List<View>(Children);
			RemoveAllViews();
			for (int i = 0; i < count; i++)
			{
				var position = first + i;
				var convert = i < old.Count && old[i].Parent == null ? old[i] : null;
				if (convert != null && adapter != null && convert.GetTag(RowTypeKey) is Java.Lang.Object t && (int)t != adapter.GetItemViewType(position))
					convert = null;
				var row = make(position, convert);
				if (row == null)
					continue;
				if (row.Parent is ViewGroup p)
					p.RemoveView(row);
				if (adapter != null)
					row.SetTag(RowTypeKey, adapter.GetItemViewType(position));
				AddView(row);
			}
		}

		private const int RowTypeKey = 0x7fffff01;
	}

	public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public virtual T Adapter
		{
			get => (T)RawAdapter;
			set => RawAdapter = value;
		}
	}

	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2,
	}

	public abstract class AbsListView : AdapterView<IListAdapter>
	{
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
			{
				View = view;
				ScrollState = scrollState;
			}

			public AbsListView View { get; }
			public ScrollState ScrollState { get; }
		}

		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

		/// <summary>The user scrolled the list until this row is the top one: the scroll state goes touch-scroll, then idle.</summary>
		public void ScrollTo(int position)
		{
			FirstVisiblePosition = Math.Max(0, Math.Min(position, Count - 1));
			ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.TouchScroll));
			ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
		}

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Drawable Divider { get; set; }

		public int DividerHeight { get; set; } = 1;

		public void SetFooterDividersEnabled(bool footerDividersEnabled) { }

		/// <summary>Selects the row and scrolls the list so that it is the top one.</summary>
		public override void SetSelection(int position)
		{
			SelectedItemPosition = position >= 0 && position < Count ? position : InvalidPosition;
			FirstVisiblePosition = Math.Max(0, Math.Min(position, Count - 1));
		}

		public void SetSelectionAfterHeaderView() => SetSelection(0);

		/// <summary>One row per item (the adapter's GetView).</summary>
		internal override void LayoutRows()
		{
			var adapter = Adapter;
			int count = Math.Min(adapter?.Count ?? 0, MaxRows);
			BuildRows(0, count, (position, convert) => adapter.GetView(position, convert, this));
		}

		/// <summary>The row view showing an adapter position, or null.</summary>
		public View GetRowView(int position) => GetChildAt(position);

		/// <summary>A tap on the row at an adapter position: a row view with its own click handler takes it, as on Android.</summary>
		public bool TapRow(int position)
		{
			var adapter = Adapter;
			if (adapter == null || position < 0 || position >= adapter.Count || !adapter.IsEnabled(position))
				return false;
			var row = GetRowView(position);
			if (row != null && row.PerformClick())
				return true;
			return PerformItemClick(row, position, adapter.GetItemId(position));
		}
	}

	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
	{
		protected AbsSpinner(Context context) : base(context)
		{
		}

		protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	/// <summary>
	/// Shows the selected item. Setting an adapter selects item 0; ItemSelected is raised on the UI queue after the
	/// selection changes (also for that first selection), as on Android.
	/// </summary>
	public class Spinner : AbsSpinner
	{
		private int notifiedPosition = InvalidPosition;

		public Spinner(Context context) : base(context)
		{
		}

		public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public string Prompt { get; set; }

		internal override void AdapterChanged()
		{
			notifiedPosition = InvalidPosition;
			SelectedItemPosition = Count > 0 ? 0 : InvalidPosition;
		}

		internal override void DataChanged()
		{
			if (SelectedItemPosition >= Count)
				SelectedItemPosition = Count - 1;
			if (SelectedItemPosition == InvalidPosition && Count > 0)
				SelectedItemPosition = 0;
			base.DataChanged();
		}

		/// <summary>Selects the item; a position past the end selects the last item, as the next layout pass does on Android.</summary>
		public override void SetSelection(int position)
		{
			if (position >= Count && Count > 0)
				position = Count - 1;
			SelectedItemPosition = position >= 0 && position < Count ? position : InvalidPosition;
			RequestRows();
		}

		/// <summary>A tap that no listener takes opens the drop-down: a dialog of the items; choosing one selects it.</summary>
		public override bool PerformClick()
		{
			if (base.PerformClick())
				return true;
			new Android.App.AlertDialog.Builder(Context).SetTitle(Prompt).SetItems(ItemTexts().ToArray(), (sender, e) => SetSelection(e.Which)).Show();
			return true;
		}

		public override View SelectedView => ChildCount > 0 ? GetChildAt(0) : null;

		internal override void LayoutRows()
		{
			var adapter = Adapter;
			int selected = SelectedItemPosition;
			BuildRows(selected, selected >= 0 && adapter != null ? 1 : 0, (position, convert) => adapter.GetView(position, convert, this));
			// a spinner that is gone is not laid out, so it tells its selection only once it is shown
			if (selected != notifiedPosition && Visibility != ViewStates.Gone)
			{
				notifiedPosition = selected;
				RaiseItemSelected(SelectedView, selected);
			}
		}

		protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
		{
			base.OnVisibilityChanged(changedView, visibility);
			if (visibility != ViewStates.Gone && SelectedItemPosition != notifiedPosition)
				RequestRows();
		}

		/// <summary>The text of each item as its drop-down row shows it.</summary>
		public IReadOnlyList<string> ItemTexts()
		{
			var list = new List<string>();
			var adapter = Adapter;
			for (int i = 0; adapter != null && i < Math.Min(adapter.Count, MaxRows); i++)
				list.Add(ViewText(adapter.GetDropDownView(i, null, this)));
			return list;
		}

		private static string ViewText(View v)
		{
			if (v is TextView t)
				return t.Text;
			if (v is ViewGroup g)
				foreach (var c in g.Children)
				{
					var s = ViewText(c);
					if (!string.IsNullOrEmpty(s))
						return s;
				}
			return string.Empty;
		}
	}
}
