/*
 * Shows one contact recipient and that recipient's calls. Init takes the id from navigation, and
 * Start calls DataBind. DataBind loads the recipient asynchronously and wraps each of its calls in
 * a CommunicationCallViewModel that shares this model's email, SMS and phone-call tasks. Saving
 * and reloading the bundle keeps the id and recipient across state loss.
 */
using System;
using System.Linq;
using Mellatra.Core.Repositories;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.Infrastructure;
using System.Collections.Generic;
using System.Collections;
using Mellatra.Core.Message;
using Cirrious.MvvmCross.Plugins.Email;
using Cirrious.MvvmCross.Plugins.PhoneCall;
using Cheesebaron.MvxPlugins.SMS;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Communication
{
	public class ContactRecipientDetailView : BaseViewModel, IRecipientDetailViewModel
	{
		readonly ICommunicationRepository communicationRepository;
		readonly IMvxComposeEmailTask emailTask;
		readonly IMvxPhoneCallTask phoneCallTask;
		readonly ISmsTask smsTask;
		ContactRecipient recipient;
		IEnumerable<CommunicationCallViewModel> calls;

		public int RecipientId
		{
			get;
			set;
		}

		public ContactRecipientDetailView(ICommunicationRepository repo, ISystemServices systemServices, IMvxComposeEmailTask emailTask, IMvxPhoneCallTask phoneCallTask, ISmsTask smsTask) : base(systemServices)
		{
			this.communicationRepository = repo;

			this.emailTask = emailTask;
			this.phoneCallTask = phoneCallTask;
			this.smsTask = smsTask;
		}

		public void Init(Navigation nav) {
			this.RecipientId = nav.Id;
		}

		public override void Start()
		{
			base.Start ();
			DataBind();
		}

		protected override void ReloadFromBundle(IMvxBundle state)
		{
			base.ReloadFromBundle(state);
			// The "RecipientId" key must match the one written in SaveStateToBundle, and
			// Convert.ToInt32 throws if the stored text is not a number.
			RecipientId = Convert.ToInt32(state.Data["RecipientId"]);
			Recipient = state.Read<ContactRecipient>();
		}

		protected override void SaveStateToBundle(IMvxBundle bundle)
		{
			base.SaveStateToBundle(bundle);
			bundle.Write(Recipient);
			bundle.Data["RecipientId"] = RecipientId.ToString();
		}

		#region Labels
		public string PropertyLabel
		{
			get { return AppGlobal.Resources.GetString("Property"); }
		}

		public string TenantLabel
		{
			get { return AppGlobal.Resources.GetString("Tenant"); }
		}

		public override string Title
		{
			get { return this["Contact"].ToUpper(); }
		}
		#endregion

		public IEnumerable<CommunicationCallViewModel> Calls
		{
			get { return calls; }
			set { calls = value; RaisePropertyChanged(() => Calls); }
		}

		public ContactRecipient Recipient
		{
			get { return recipient; }
			set {
				recipient = value;
				RaisePropertyChanged(() => Recipient);
			}
		}

		void DataBind() {
			// An id of zero or below skips loading, so Recipient and Calls keep their current
			// values.
			if (RecipientId > 0)
			{
				IsLoading = true;
				communicationRepository.GetContactRecipient(RecipientId).ContinueWith(x => {
					// The continuation also runs for faulted or cancelled tasks, so any failure or
					// a null result ends in the error dialog.
					if (x != null && !x.IsFaulted && !x.IsCanceled && x.Result != null)
					{
						Recipient = x.Result;
						// Select is lazy, so new call view models are created each time Calls is
						// enumerated.
						Calls = Recipient.Calls.Select(y => new CommunicationCallViewModel(y, Recipient, systemServices, emailTask, smsTask, phoneCallTask));
					}
					else
						DisplayErrorDialog(this["ServerError"], this["Error"]);
					// Loading is cleared on both the success and the error paths.
					IsLoading = false;
				});
			}
		}

		public override void IsResumed ()
		{
			base.IsResumed ();
			GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("Emergency Contact Detail", AppGlobal.IsOnline());
		}
	}
}
