/*
 * Spinner that offers the sort orders available for one work order list type and turns the chosen
 * entry into an ordered list of sort parameters. DataBind builds the candidate SortParameter array
 * for the list type, shows the display names, and selects the entry whose name matches
 * UserState.SortDisplayOption. Every selection stores that name back to UserState, sets
 * PrimarySort and SelectedSortParameters, and raises SortChanged with the list. The list type and
 * the candidate array are saved with the view state so the sort lists can be rebuilt after a
 * restore without raising the event.
 */
using Android.Content;
using Android.Widget;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Mellatra.Core.ViewModels;
using Mellatra.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Mellatra.Android.Controls
{
    public class SortPicker : Spinner
    {
        public event EventHandler<SortChangedEventArgs> SortChanged;
        /// <summary>
        /// This is the entry chosen by the user, and it is always the first item of
        /// SelectedSortParameters.
        /// </summary>
        public SortParameter PrimarySort
        {
            get; private set;
        }
        /// <summary>
        /// Holds the primary sort and, when GetSecondarySort gives one, a date sort used as a
        /// tie-break.
        /// </summary>
        public IList<SortParameter> SelectedSortParameters
        {
            get;
            private set;
        }
        public SortPicker(Context context) : this(context, null, 0) { }
        public SortPicker(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public SortPicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected SortPicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// The candidates shown in the spinner, in the same order as the adapter rows; SetSelection
        /// and restore index this array directly, so it must be filled by DataBind or by restore
        /// first.
        /// </summary>
        private SortParameter[] sorts;
        /// <summary>
        /// Decides which candidate set is built and which secondary date sort is added.
        /// </summary>
        private WoListType woListType;

        public void DataBind(WoListType listType)
        {
            woListType = listType;
            // Every branch puts a date sort first, so index 0, the fallback when no saved name
            // matches, is always a date order.
            switch (listType)
            {
                // Open lists show no request type entry but add an impairments sort, marked
                // descending, and their date entry is set to ascending.
                case WoListType.Open:
                    sorts = new[] {
                    new SortParameter {
                       DisplayName = AppGlobal.Resources.GetString("Date"),
                       Column = "DateScheduled",
                       IsDescending = false
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("BUILDING"),
                        Column = "BuildingName"
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("Priority"),
                        Column = "Priority",
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("Impairments"),
                        Column = "IsImpairment",
                        IsDescending = true
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("workorder_search_work_order_num"),
                        Column = "SortId",
                    }};
                    break;
                // Assigned and Scheduled lists share one candidate set with the date set to
                // ascending.
                case WoListType.Assigned:
                case WoListType.Scheduled:
                    sorts = new[] {
                    new SortParameter {
                       DisplayName = AppGlobal.Resources.GetString("Date"),
                       Column = "DateScheduled",
                       IsDescending = false
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("Request_Type"),
                        Column = "RequestTypeDescription"
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("BUILDING"),
                        Column = "BuildingName"
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("Priority"),
                        Column = "Priority"
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("workorder_search_work_order_num"),
                        Column = "SortId"
                    }};
                    break;
                // Completed lists sort by completion date, newest first, instead of scheduled
                // date.
                case WoListType.Completed:
                    sorts = new[] {
                    new SortParameter {
                       DisplayName = AppGlobal.Resources.GetString("Date"),
                       Column = "DateCompleted",
                       IsDescending = true
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("Request_Type"),
                        Column = "RequestTypeDescription"
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("BUILDING"),
                        Column = "BuildingName"
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("Priority"),
                        Column = "Priority",
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("workorder_search_work_order_num"),
                        Column = "SortId",
                    }};
                    break;
                // Any other list type uses scheduled date marked descending.
                default:
                    sorts = new[] {
                    new SortParameter {
                       DisplayName = AppGlobal.Resources.GetString("Date"),
                       Column = "DateScheduled",
                       IsDescending = true
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("Request_Type"),
                        Column = "RequestTypeDescription"
                    },
                    new SortParameter {
                        DisplayName =
                        AppGlobal.Resources.GetString("BUILDING"),
                        Column = "BuildingName"
                    },
                    new SortParameter {
                        DisplayName = AppGlobal.Resources.GetString("Priority"),
                        Column = "Priority"
                    },
                    new SortParameter
                    {
                        DisplayName = AppGlobal.Resources.GetString("workorder_search_work_order_num"),
                        Column = "SortId"
                    }};
                    break;
            }

            // The adapter holds only the display names, so row i of the spinner matches sorts[i].
            var spineerAdapter = new ArrayAdapter(Context, global::Android.Resource.Layout.SimpleSpinnerItem, sorts.Select(x => x.DisplayName).ToArray());
            spineerAdapter.SetDropDownViewResource(Resource.Layout.SimpleSpinnerDropDownItem);
            Adapter = spineerAdapter;
            // Reselects the user's saved choice by display name; this goes through the overridden
            // SetSelection, so SortChanged is raised during DataBind as well.
            SetSelection(GetSortTextPosition(UserState.SortDisplayOption));
        }

        /// <summary>
        /// The match is on the localized display name, so a name saved under another language finds
        /// nothing and falls back to position 0.
        /// </summary>
        private int GetSortTextPosition(string displayName)
        {
            for (var i = 0; i < sorts.Length; i++)
            {
                if (displayName == sorts[i].DisplayName)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Date and work order number sorts get no tie-break; any other column gets a date sort
        /// that matches the list type.
        /// </summary>
        private SortParameter GetSecondarySort(SortParameter parm)
        {
            if (parm.Column == "SortId" || parm.Column == "DateScheduled" || parm.Column == "DateCompleted")
                return null;
            // For example, choosing Priority on a Completed list gives Priority followed by
            // DateCompleted descending, while on an Open list Priority is followed by
            // DateScheduled ascending.
            switch (woListType)
            {
                case WoListType.Completed:
                    return new SortParameter
                    {
                        Column = "DateCompleted",
                        IsDescending = true
                    };
                case WoListType.Assigned:
                case WoListType.Open:
                case WoListType.Scheduled:
                    return new SortParameter
                    {
                        Column = "DateScheduled",
                        IsDescending = false
                    };
                // List types not named above get scheduled date in descending order.
                default:
                    return new SortParameter
                    {
                        Column = "DateScheduled",
                        IsDescending = true
                    };
            }
        }

        public override IParcelable OnSaveInstanceState()
        {
            var state = new Bundle();
            state.PutParcelable("instanceState", base.OnSaveInstanceState());
            // The list type and the whole candidate array are saved, so restore can rebuild the
            // sort lists without calling DataBind.
            state.PutEnum("WoListType", this.woListType);
            state.PutObject("sorts", this.sorts);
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
            this.woListType = viewState.GetEnum<WoListType>("WoListType");
            sorts = viewState.GetObject<SortParameter[]>("sorts");
            // The position is looked up again from UserState instead of being read from the saved
            // spinner state.
            var position = GetSortTextPosition(UserState.SortDisplayOption);
            // SetSelectedSorts is called directly rather than SetSelection, so restore neither
            // writes UserState nor raises SortChanged.
            SetSelectedSorts(sorts[position]);
            base.OnRestoreInstanceState(viewState.GetParcelable("instanceState"));
        }

        /// <summary>
        /// A new list is built on each call, so a list handed out with an earlier event is not
        /// changed by later selections.
        /// </summary>
        private void SetSelectedSorts(SortParameter primarySort)
        {
            this.PrimarySort = (primarySort);
            this.SelectedSortParameters = (new List<SortParameter>(2));
            SelectedSortParameters.Add(this.PrimarySort);
            SortParameter secondarySort = GetSecondarySort(this.PrimarySort);
            if (secondarySort != null)
            {
                SelectedSortParameters.Add(secondarySort);
            }
        }

        /// <summary>
        /// Unlike the base Spinner, each call, including one for the position already selected,
        /// saves the choice to UserState and raises SortChanged.
        /// </summary>
        public override void SetSelection(int position)
        {
            base.SetSelection(position);
            var selectedSort = sorts[position];
            UserState.SortDisplayOption = selectedSort.DisplayName;
            SetSelectedSorts(selectedSort);
            if (SortChanged != null)
            {
                // The event carries the same list instance that SelectedSortParameters holds.
                SortChanged(this, new SortChangedEventArgs(SelectedSortParameters));
            }
        }

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            // Hiding uses Gone, so the picker also gives up its space in the layout.
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }
    }

    /// <summary>
    /// Wraps the ordered sort list produced by the latest selection, primary sort first.
    /// </summary>
    public class SortChangedEventArgs : EventArgs
    {
        public SortChangedEventArgs(IList<SortParameter> sorts) =>
            Sorts = sorts;

        public IList<SortParameter> Sorts
        {
            get;
            private set;
        }
    }
}
