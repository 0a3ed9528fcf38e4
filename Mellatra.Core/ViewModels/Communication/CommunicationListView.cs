/*
 * Paged list of emergency communications, filtered by a subject and property that the
 * FilterMenuView sends through FilterMessage. The filter subscription lives only while the screen
 * is resumed: IsResumed subscribes and rebinds, and IsPaused unsubscribes. Each bind asks the
 * repository for one page of 20, newest DateSent first, and SetResultList stores the page and
 * clears the loading flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Communication
{
	public class CommunicationListView : AbstractListView<Employees.Api.Models.Communication>, IMenuViewModel	
	{
		private readonly ICommunicationRepository communicationRepository;
		private readonly IAreaRepository areaRepository;
        private MvxSubscriptionToken filterToken;

		public IMvxViewModel MenuView { get; private set; }

		public override string Title { get { return this["EmergencyList"]; } }
        protected override Module CurrentModule { get { return Module.Emergency; } }

		public CommunicationListView(ICommunicationRepository repo,IAreaRepository areaRepository, ISystemServices systemServices) : base (systemServices, areaRepository)
		{
			communicationRepository = repo;
			this.areaRepository = areaRepository;
			MenuView = new FilterMenuView (this.areaRepository, oq.Messenger);
		}

		public void Init ()
		{
			SetProperty ();
		}

		public override void IsPaused()
		{
			base.IsPaused();

            // The null check makes a repeated pause harmless, and clearing the token keeps a stale
            // one from being unsubscribed twice.
            if (filterToken != null)
				oq.Messenger.Unsubscribe<FilterMessage>(filterToken);
            filterToken = null;
		}

		public override void IsResumed()
		{
            // Subscribing on the main thread lets OnSearchApplied update bound properties
            // directly.
            filterToken = oq.Messenger.SubscribeOnMainThread<FilterMessage> (OnSearchApplied);
			DataBind();
			AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("Emergency List", AppGlobal.IsOnline());
        }

		public List<Employees.Api.Models.Communication> Communications
		{
			get { return list; }
			set 
			{ 
				list = value; 
				RaisePropertyChanged(() => Communications); 
			}
		}

		protected override Task<QueryResult<Employees.Api.Models.Communication>> DataBindCall()
		{
			IsLoading = true;
    		
			// Page size is 20, so currentPage 2 skips 40 and returns items 41 to 60; InlineCount
			// asks for the total across all pages.
			return communicationRepository.Get(new NotificationQuery 
				{ 
					InlineCount = InlineCountType.AllPages, 
					PropertyID = PropertyID, 
					Top = 20, 
					Skip=currentPage * 20, 
					Subject = SearchText,
					OrderBy = new [] { "DateSent DESC" }
			});
		}

		protected override void SetResultList(Employees.Api.Models.Communication[] resultList)
		{
			Communications = resultList.ToList(); 
			IsLoading = false;
		}

		public IMvxCommand ShowDetail
		{
			get
			{
				return new MvxCommand<Mellatra.Employees.Api.Models.Communication>(item => 
					{
						// The id is passed to CommunicationView as a string in the parameter
						// dictionary.
						var args = new Dictionary<string, string> { {"id", item.ID.ToString()} };
						
						ShowViewModel<CommunicationView>(args);
					});
			}
		}

        private void OnSearchApplied(FilterMessage msg)
		{
			SearchText = msg.Subject;
			PropertyID = msg.PropertyID; 
			// A new filter starts again from the first page before rebinding.
			currentPage = 0; 
			DataBind();
		}

        public void SetMenuSelection()
		{
		}
	}
}
