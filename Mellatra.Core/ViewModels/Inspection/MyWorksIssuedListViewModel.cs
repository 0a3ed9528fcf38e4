/*
 * Lists the property inspections issued to the current user, one page of 20 at a time, for the PI
 * module. The base list view model supplies the property ID, sort strings and current page, which
 * CustomDataCall passes to the repository query. A FilterMenuVM created with this screen as its
 * host provides those filter choices. ShowDetail opens the detail screen for a tapped inspection.
 */
using Mellatra.Employees.Api.Client.v2Models.Inspections.Queries;
using Mellatra.Core.Repositories;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Mellatra.Core.Message.Inspection;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Windows.Input;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google_Analytics = AS.Google.Analytics.Droid.GoogleAnalyticsTracker;

namespace Mellatra.Core.ViewModels.Inspection
{
    public class MyWorksIssuedListViewModel : AbstractInspectionListViewModel<Views.Inspections.Inspection>
    {
        public override string Title
        {
            get { return this["MyPropertyInspections"]; }
        }

        protected override Module CurrentModule
        {
            get { return Module.PI; }
        }

        public MyWorksIssuedListViewModel(IInspectionRepository insepctionRepository, IAreaRepository areaRepository, ISystemServices systemServices)
            : base(systemServices, areaRepository)
        {
            AreaRepository = areaRepository;
            InspectionRepository = insepctionRepository;
            // Passing this as the host makes FilterMenuVM drop the CompletedOn sort option for
            // this screen.
            MenuView = new FilterMenuVM(systemUtil, AreaRepository, this);

        }

        public void Init()
        {
            SetProperty();
        }

        public override void IsResumed()
        {
            base.IsResumed();
            // Records a screen view each time the screen resumes, together with the current online
            // state.
            Google_Analytics.GetInstance("UA-00000000-0", 10).TrackScreenView("My PI List", AppGlobal.IsOnline());
        }

        protected override Task<QueryResult<Views.Inspections.Inspection>> CustomDataCall()
        {
            // MaxResults fixes the page size at 20, so currentPage selects which block of 20 the
            // repository returns.
            return InspectionRepository.GetMyIssuedList(new IssuedInspectionsListQuery()
            {
                PropertyId = PropertyID,
                Sorts = SortOptions,
                MaxResults = 20,
                Page = currentPage
            });
        }

        public ICommand ShowDetail
        {
            get
            {
                return new MvxCommand<Views.Inspections.Inspection>(x =>
                {
                    Dictionary<string, string> parms = new Dictionary<string, string>();
                    // Navigation parameters are a string dictionary, so the inspection ID is
                    // converted to text under the "inspectionId" key.
                    parms.Add("inspectionId", x.ID.ToString());
                    ShowViewModel<InspectionDetailViewModel>(parms);
                });
            }
        }

    }
}
