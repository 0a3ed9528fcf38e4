/*
 * Shows the inspection tasks that require correction, limited to those marked Fixed, for the
 * selected property, 20 per page. CustomDataCall checks the connection first. When offline it
 * shows an error, publishes an ExitMessage and returns null without querying. Each row from the
 * repository is wrapped in a RequiresCorrectionPendingTaskListItemVM, and repository errors are
 * logged and reported with a null result. ShowDetail opens the task detail screen with the task ID
 * and the formatted completion date.
 */
using Mellatra.Core.Repositories;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Mellatra.Core.ViewModels.Inspection;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Employees.Api.Client.v2Models.Inspections.Queries;
using Mellatra.Core.Message;
using Serilog;
using Google_Analytics = AS.Google.Analytics.Droid.GoogleAnalyticsTracker;

namespace Mellatra.Core.ViewModels.Inspection.Overview
{
    public class RequiresCorrectionPendingTaskListVM : AbstractInspectionListViewModel<RequiresCorrectionPendingTaskListItemVM>
    {
        /// <summary>
        /// Overridden so the item list is stored in the base list field and raises a change
        /// notification whenever it is replaced.
        /// </summary>
        public override List<RequiresCorrectionPendingTaskListItemVM> Inspections
        {
            get { return list; }
            set
            {
                list = value;
                RaisePropertyChanged(() => Inspections);
            }
        }


        public RequiresCorrectionPendingTaskListVM(IInspectionRepository inspectionRepository, IAreaRepository areaRepository, ISystemServices systemServices)
            : base(systemServices, areaRepository)
        {
            InspectionRepository = inspectionRepository;
            AreaRepository = areaRepository;
            // This screen as host makes FilterMenuVM drop the ExpectedCompletionDate sort option.
            MenuView = new FilterMenuVM(systemUtil, AreaRepository, this);
            // Starts with a single empty sort string, so queries run before any filter message
            // carry no sort column.
            SortOptions = new string[] { "" };
        }

        public override string Title
        {
            get { return this["inspection_requires_correction"]; }
        }

        protected override async Task<QueryResult<RequiresCorrectionPendingTaskListItemVM>> CustomDataCall()
        {
            if (!systemUtil.IsOnline)
            {
                // The dialog is awaited, so it completes before the ExitMessage is published.
                await DisplayErrorDialogAsync(this["No_internet_connection_Overview_disable"], "");
                systemUtil.Messenger.Publish(new ExitMessage(this));
                return null;
            }

            try
            {
                var result = await InspectionRepository.GetRequiresCorrectionTasks(new RequiresCorrectionListQuery()
                {
                    PropertyId = PropertyID,
                    ShowOnly = RequiresCorrectionListQuery.ShowOnlyEnum.Fixed,
                    Sorts = SortOptions,
                    MaxResults = 20,
                    Page = currentPage
                });

                // Select is lazy; the ToArray call below builds each item view model once, while
                // the result is still in hand.
                var items = result.Results.Select(x => new RequiresCorrectionPendingTaskListItemVM() { ListItem = x });

                return new QueryResult<RequiresCorrectionPendingTaskListItemVM>()
                {
                    Total = result.Total,
                    Results = items.ToArray()
                };
            }
            catch (Exception ex)
            {
                // Serilog records PropertyID as a structured PropertyId property along with the
                // exception.
                Log.Error(ex, "GetRequiresCorrectionTasks Failed PropertyID={PropertyId}", PropertyID);
                DisplayErrorDialog(ex.StackTrace, "Error");
                return null;
            }
        }

        public override void IsResumed()
        {
            base.IsResumed();
            Google_Analytics.GetInstance("UA-00000000-0", 10).TrackScreenView("Requires Correction List", AppGlobal.IsOnline());
        }

        /// <summary>
        /// Overridden with an empty body, so this screen does nothing when asked to set its menu
        /// selection.
        /// </summary>
        public override void SetMenuSelection()
        {
        }

        public System.Windows.Input.ICommand ShowDetail
        {
            get
            {
                return new MvxCommand<RequiresCorrectionPendingTaskListItemVM>(x =>
                {
                    Dictionary<string, string> parms = new Dictionary<string, string>();
                    parms.Add("inspectionTaskId", x.ListItem.InspectionTaskId.ToString());
                    // Formats the date with the same resource format as the list item, and sends
                    // an empty string when no completion date exists.
                    parms.Add("DateCompleted", x.ListItem.DateCompleted == null ? "" : x.ListItem.DateCompleted.Value.ToString(AppGlobal.Resources.GetString("Local_Full_Date_Time_Format")));
                    ShowViewModel<RequiresCorrectionTaskDetailVM>(parms);
                });
            }
        }
    }
}
