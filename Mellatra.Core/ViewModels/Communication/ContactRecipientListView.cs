/*
 * Supplies contact recipients to AbstractRecipientList one page of 20 at a time, filtered by
 * property and communication and sorted by name, and opens the detail screen for the recipient the
 * user picks.
 */
using Mellatra.Core.Infrastructure;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using System.Threading.Tasks;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Communication
{
	public class ContactRecipientListView : AbstractRecipientList<ContactRecipient>
	{
		public ContactRecipientListView(ICommunicationRepository repo, ISystemServices systemServices, IAreaRepository areaRepository) : base(systemServices, areaRepository)
		{
			// The repository goes into an inherited field that CustomDataCall reads.
			this.communicationRepository = repo;
		}

		public override string Title
		{
			get { return this["CONTACT_RECIPIENTS"]; }
		}

		protected override Task<QueryResult<ContactRecipient>> CustomDataCall ()
		{
			// Skip is the page index times the page size; for example, page 2 skips 40 and returns
			// recipients 41 to 60.
			return this.communicationRepository.GetContactRecipientList(new RecipientQuery {
				InlineCount = InlineCountType.AllPages,
				PropertyID = this.PropertyID,
				Top = 20,
				Skip = (this.currentPage * 20),
				CommunicationID = this.communicationId,
				OrderBy = new[] { "Name ASC" }
			});
		}

		public IMvxCommand ShowDetail
		{
			get
			{
				return new MvxCommand<ContactRecipient>(item => {
					// The recipient id travels in Navigation, which
					// ContactRecipientDetailView.Init reads back as RecipientId.
					this.ShowViewModel<ContactRecipientDetailView>(new Navigation { Id = item.ID });
				});
			}
		}

		public override void IsResumed ()
		{
			base.IsResumed ();
			GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("Emergency Contacts", AppGlobal.IsOnline());
		}
	}
}
