/*
 * Wraps one requires-correction row for display in a list. Assigning ListItem is the only way the
 * display properties change, because their setters are private. It copies the row's text fields
 * and formats the completion date with the localized full date-time format. It also decides
 * whether the floor line is shown.
 */
using Mellatra.Core.ViewModels.Contracts;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Text;

namespace Mellatra.Core.ViewModels.Inspection.Overview
{
    public class RequiresCorrectionPendingTaskListItemVM : MvxViewModel, IInspectionCorrectionInfo
    {
        /// <summary>
        /// Holds the row as last assigned; the copied display fields are refreshed only when this
        /// property is set again.
        /// </summary>
        RequiresCorrectionListVM listItem;
        public RequiresCorrectionListVM ListItem
        {
            get { return listItem; }
            set
            {
                listItem = value;
                RaisePropertyChanged(() => ListItem);
                // All values are copied from the new row on every assignment, so bindings see the
                // new row's data immediately after ListItem changes.
                this.Description = listItem.InspectionTaskDescription;
                this.PropertyName = listItem.PropertyName;
                this.BuildingName = listItem.BuildingName;
                this.AreaName = listItem.AreaName;
                this.Floor = listItem.AreaName;
                // A missing completion date becomes an empty string, which makes ShowDateCompleted
                // false and hides the date in the view.
                this.DateCompleted = listItem.DateCompleted == null ? "" : listItem.DateCompleted.Value.ToString(AppGlobal.Resources.GetString("Local_Full_Date_Time_Format"));
                // Whitespace is trimmed before comparing, so "Block A " and "Block A" count as
                // equal and ShowFloor is false. Both AreaName and BuildingName must be non-null
                // here or Trim throws.
                this.ShowFloor = listItem.AreaName.Trim() != listItem.BuildingName.Trim();
            }
        }

        string description = string.Empty;
        public string Description
        {
            get { return description; }
            private set
            {
                this.RaiseAndSetIfChanged(ref description, value, () => Description);
            }
        }

        string propertyName = string.Empty;
        public string PropertyName
        {
            get { return propertyName; }
            private set
            {
                this.RaiseAndSetIfChanged(ref propertyName, value, () => PropertyName);
            }
        }

        string buildingName = string.Empty;
        public string BuildingName
        {
            get { return buildingName; }
            private set
            {
                this.RaiseAndSetIfChanged(ref buildingName, value, () => BuildingName);
            }
        }

        string areaName = string.Empty;
        public string AreaName
        {
            get { return areaName; }
            private set
            {
                this.RaiseAndSetIfChanged(ref areaName, value, () => AreaName);
            }
        }

        bool hasAttachments = false;
        public bool HasAttachments
        {
            get { return hasAttachments; }
            private set
            {
                this.RaiseAndSetIfChanged(ref hasAttachments, value, () => HasAttachments);
            }
        }

        /// <summary>
        /// Uses its own setter instead of RaiseAndSetIfChanged because ShowDateCompleted is
        /// computed from this value and must be notified too.
        /// </summary>
        string dateCompleted = string.Empty;
        public string DateCompleted
        {
            get { return dateCompleted; }
            private set
            {
                dateCompleted = value;
                RaisePropertyChanged(() => DateCompleted);
                RaisePropertyChanged(() => ShowDateCompleted);
            }
        }

        public bool ShowDateCompleted
        {
            get { return !string.IsNullOrEmpty(DateCompleted); }
        }

        /// <summary>
        /// Returns the localized "completed on" label text that the view can show beside the date.
        /// </summary>
        public string completedOn
        {
            get
            {
                return AppGlobal.Resources.GetString("widCompletedOn");
            }
        }

        string _floor = string.Empty;

        public string Floor
        {
            get { return _floor; }
            private set { this.RaiseAndSetIfChanged(ref _floor, value, () => Floor); }
        }

        bool _showFloor = false;

        /// <summary>
        /// Shows the floor when the area differs from the building.
        /// </summary>
        public bool ShowFloor
        {
            get { return _showFloor; }
            private set { this.RaiseAndSetIfChanged(ref _showFloor, value, () => ShowFloor); }
        }
    }
}
