/*
 * Forwards the platform's ItemSelected callback to SelectionMade. SetSelection also raises
 * SelectionMade itself when the position does not change, a case in which Android reports no
 * selection. SelectedItemId and SelectedItemName read the GenericListView at the selected position
 * of an ArrayAdapter<GenericListView>. SetSelectionById turns an entry ID into a position through
 * GetPositionById.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Mellatra.Core.ViewModels;

namespace Mellatra.Android
{
    /// <summary>
    /// A spinner over an ArrayAdapter of GenericListView: its item id is the ID of the selected entry.
    /// SelectionMade is raised for each selection, also when the selected entry is chosen again.
    /// </summary>
    public class ASpinner : Spinner
    {
        public event EventHandler<ItemSelectedEventArgs> SelectionMade;

        public ASpinner(Context context) : this(context, null, 0) { }
        public ASpinner(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public ASpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            // Every constructor subscribes, including the one used when the runtime wraps an
            // existing Java instance, so forwarding works however the spinner is created.
            ItemSelected += OnItemSelected;
        }

        protected ASpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            ItemSelected += OnItemSelected;
        }

        private GenericListView SelectedEntry
        {
            get
            {
                var adapter = Adapter as ArrayAdapter<GenericListView>;
                // An empty selection (position -1), an out-of-range position or another adapter
                // type all give null, and the callers then fall back to the base id or to null.
                if (adapter == null || SelectedItemPosition < 0 || SelectedItemPosition >= adapter.Count)
                    return null;
                return adapter.GetItem(SelectedItemPosition);
            }
        }

        public override long SelectedItemId
        {
            get
            {
                var entry = SelectedEntry;
                return entry != null ? entry.ID : base.SelectedItemId;
            }
        }

        public string SelectedItemName
        {
            get
            {
                var entry = SelectedEntry;
                return entry != null ? entry.Name : null;
            }
        }

        /// <summary>
        /// This is a linear search by ID, and no adapter or no match gives 0, the first entry. For
        /// IDs 5, 9 and 12, an id of 9 gives 1 and an id of 7 gives 0.
        /// </summary>
        public int GetPositionById(int id)
        {
            var adapter = Adapter as ArrayAdapter<GenericListView>;
            if (adapter == null)
                return 0;
            for (int i = 0; i < adapter.Count; i++)
            {
                if (adapter.GetItem(i).ID == id)
                    return i;
            }
            return 0;
        }

        public void SetSelectionById(int id)
        {
            SetSelection(GetPositionById(id));
        }

        public override void SetSelection(int position)
        {
            // This must be read before the base call, which moves SelectedItemPosition to
            // position. Only an unchanged position raises the event here, because a changed one
            // already reaches SelectionMade through ItemSelected.
            bool reselected = position == SelectedItemPosition;
            base.SetSelection(position);
            if (reselected && position >= 0)
                SelectionMade?.Invoke(this, new ItemSelectedEventArgs(this, SelectedView, position, SelectedItemId));
        }

        private void OnItemSelected(object sender, ItemSelectedEventArgs e)
        {
            SelectionMade?.Invoke(this, e);
        }
    }
}
