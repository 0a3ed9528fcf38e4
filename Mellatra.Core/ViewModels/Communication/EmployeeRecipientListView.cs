/*
 * Supplies the employee recipients of a communication, one page at a time, to the shared
 * AbstractRecipientList base, which holds the page index, property and communication IDs. Each
 * page request asks for 20 recipients sorted by first name and then last name, and ShowDetail
 * opens the detail view for a tapped recipient by its ID.
 */
using AS.Google.Analytics.Droid;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace Mellatra.Core.ViewModels.Communication
{
    public class EmployeeRecipientListView : AbstractRecipientList<EmployeeRecipient>
    {
        public EmployeeRecipientListView(ICommunicationRepository repo, ISystemServices systemServices, IAreaRepository areaRepository)
            : base(systemServices, areaRepository)
        {
            this.communicationRepository = repo;
        }

        public override string Title
        {
            get { return this["EMPLOYEE_RECIPIENTS"]; }
        }

        protected override Task<QueryResult<EmployeeRecipient>> CustomDataCall()
        {
            // Page size is fixed at 20: currentPage 0 fetches rows 1–20, and currentPage 2 skips
            // 40 to fetch rows 41–60. The AllPages inline count asks for the total across all
            // pages along with the rows.
            return communicationRepository
                .GetEmployeeRecipientList(new RecipientQuery { InlineCount = InlineCountType.AllPages,
                                                        PropertyID = PropertyID,
                                                        Top = 20,
                                                        Skip = currentPage * 20,
                                                        CommunicationID = communicationId,
                                                        OrderBy = new[] { "FirstName ASC", "LastName ASC" } });
        }

        public IMvxCommand ShowDetail
        {
            get
            {
                return new MvxCommand<EmployeeRecipient>(item =>
                    ShowViewModel<EmployeeRecipientDetailView>
                    (new BaseViewModel.Navigation { Id = item.ID }));
            }
        }

        public override void IsResumed()
        {
            // Base resume logic runs first, then a screen view is recorded.
            base.IsResumed();

            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10)
                .TrackScreenView("Emergency Employees", AppGlobal.IsOnline());
        }
    }
}
