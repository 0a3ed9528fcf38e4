/*
 * Spinner that lists the properties returned by Areas.GetPropertyList for a module, with an extra
 * entry of ID 0 placed first. Choosing an entry writes its ID to AppGlobal.SelectedPropertyID and
 * raises PropertyChanged. The fireEvent flag mutes that event while DataBind sets the initial
 * selection from the global ID. The selected ID, not the position, is saved with the view state
 * and mapped back to a position on restore.
 */
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.Util;
using Mellatra.Core.ViewModels;
using Mellatra.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using static Mellatra.Core.Data;

namespace Mellatra.Android.Controls
{
    /// <summary>
    /// Carries the ID and display name of the entry that was just selected.
    /// </summary>
    public class PropertyChangedEventArgs : EventArgs
    {
        public int PropertyID { get; set; }
        public string PropertyName { get; set; }
    }

    public class PropertyPicker : Spinner
    {
        private static readonly GenericListView empty = new GenericListView() { ID = 0 };

        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        public GenericListView SelectedProperty
        {
            get
            {
                // SelectedItemPosition is negative while the spinner has no selection.
                if (SelectedItemPosition < 0 || Adapter == null)
                    return empty;
                return ((ArrayAdapter<GenericListView>)Adapter).GetItem(SelectedItemPosition);
            }
        }

        public PropertyPicker(Context context) : this(context, null, 0) { }
        public PropertyPicker(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        /// <summary>
        /// Cleared while DataBind runs so that the initial selection updates AppGlobal without
        /// raising PropertyChanged.
        /// </summary>
        private bool fireEvent = true;

        public PropertyPicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        protected PropertyPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsPropertySelected =>
            SelectedProperty != null;

        public void DataBind(Module module, bool showAllProperties, Action onLoad = null)
        {
            fireEvent = false;
            try
            {
                // The lookup result is taken with WaitResult and bound within the same call;
                // onLoad runs only after binding succeeds.
                IEnumerable<GenericListView> lookupData = Areas.GetPropertyList(module).WaitResult();
                DataBindCompleted(lookupData, showAllProperties);
                onLoad?.Invoke();
            }
            catch (Exception ex)
            {
                UiHelper.NotifyAppError(Context, ex);
            }
        }

        private void DataBindCompleted(IEnumerable<GenericListView> x, bool showAllProperties)
        {
            // Copied to a list so the first entry can be inserted without touching the caller's
            // sequence.
            IList<GenericListView> data = x.ToList();
            var all = new GenericListView()
            {
                ID = 0,
                Name = showAllProperties ? AppGlobal.Resources.GetString("AllProperties") : string.Empty
            };
            data.Insert(0, all);
            var adapter = new ArrayAdapter<GenericListView>(Context, global::Android.Resource.Layout.SimpleSpinnerItem, data);
            adapter.SetDropDownViewResource(Resource.Layout.SimpleSpinnerDropDownItem);
            this.Adapter = adapter;
            // Selects the entry matching the global ID while events are still muted; fireEvent is
            // turned back on only after this.
            SetSelection(GetPositionByPropertyId(AppGlobal.SelectedPropertyID));
            fireEvent = true;
        }

        /// <summary>
        /// Linear search by ID that falls back to position 0, the inserted entry; with entries of
        /// ID 0, 7 and 12, ID 12 gives 2 and ID 99 gives 0.
        /// </summary>
        private int GetPositionByPropertyId(int propertyID)
        {
            if (Adapter == null)
                return 0;
            var arrayAdapter = (ArrayAdapter<GenericListView>)Adapter;
            for (int i = 0; i < arrayAdapter.Count; i++)
            {
                if (arrayAdapter.GetItem(i).ID == propertyID)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Reselecting the current position or calling this before an adapter is set does nothing,
        /// so neither the global ID nor the event changes in those cases.
        /// </summary>
        public override void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
                return;

            if (Adapter == null)
                return;

            base.SetSelection(position);

            var selectedProperty = ((ArrayAdapter<GenericListView>)Adapter).GetItem(position);
            AppGlobal.SelectedPropertyID = selectedProperty.ID;
            OnPropertyChanged(selectedProperty);
        }

        public override IParcelable OnSaveInstanceState()
        {
            var state = new Bundle();
            state.PutParcelable("instanceState", base.OnSaveInstanceState());
            // The ID is saved rather than the position, so restore still finds the right entry if
            // the order of the list changes.
            state.PutInt("PropertyID", this.SelectedProperty.ID);
            return state;
        }

        public override void OnRestoreInstanceState(IParcelable state)
        {
            var viewState = state as Bundle;
            if (viewState == null)
            {
                base.OnRestoreInstanceState(state);
                return;
            }
            base.OnRestoreInstanceState(viewState.GetParcelable("instanceState"));
            int propertyID = viewState.GetInt("PropertyID");
            // The spinner is reselected only when the saved ID differs from the global one; an ID
            // missing from the list falls back to the first entry.
            if (propertyID != AppGlobal.SelectedPropertyID)
                SetSelection(GetPositionByPropertyId(propertyID));
        }

        protected virtual void OnPropertyChanged(GenericListView property)
        {
            // The event is raised only when there are subscribers and DataBind is not in progress.
            if (PropertyChanged != null && fireEvent)
            {
                PropertyChanged(this, new PropertyChangedEventArgs()
                {
                    PropertyID = property.ID,
                    PropertyName = property.Name
                });
            }
        }
    }
}
