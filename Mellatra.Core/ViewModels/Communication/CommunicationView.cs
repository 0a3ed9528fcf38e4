/*
 * Shows one communication in detail. Init stores the id, and Start builds the detail menu with
 * that id before fetching the record from the repository. The fetched Communication feeds the
 * computed status, response and channel properties the view binds to. Saved state holds the whole
 * record, so a restored view gets its id back from it. Commands let the user refresh, call the
 * sender after confirming the number, or write an email to the sender.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.Repositories;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Employees.Api.Models;
using Acr.UserDialogs;
using System.Windows.Input;
using AS.Google.Analytics.Droid;
using Cirrious.MvvmCross.Plugins.Email;
using Cirrious.MvvmCross.Plugins.PhoneCall;

namespace Mellatra.Core.ViewModels.Communication
{
	public class CommunicationView : BaseViewModel, IMenuViewModel
	{
		Employees.Api.Models.Communication communication;
		readonly ICommunicationRepository communicationRepository;
		readonly IMvxComposeEmailTask emailTask;
		readonly IMvxPhoneCallTask phoneCallTask;

		/// <summary>
		/// The messenger and dialog service go into inherited fields: the messenger is handed to
		/// the detail menu in Start, and the dialog service shows the call confirmation.
		/// </summary>
		public CommunicationView (ICommunicationRepository repo, IMvxMessenger messenger, IUserDialogs userInteraction, IMvxComposeEmailTask emailTask, IMvxPhoneCallTask phoneCallTask)
		{
			this.communicationRepository = repo;
			this.messenger = messenger;
			this.userInteraction = userInteraction;
			this.emailTask = emailTask;
			this.phoneCallTask = phoneCallTask;
		}

		public Employees.Api.Models.Communication Communication
		{
			get { return communication; }
			set
			{
				communication = value;
				RaisePropertyChanged(() => Communication);

				// These three properties are computed from Communication, so they are raised here
				// to make bindings refresh with the new record.
				RaisePropertyChanged(() => StatusDrawable);
				RaisePropertyChanged(() => HasResponses);
				RaisePropertyChanged(() => StatusLabel);
			}
		}

		public void Init(int id) {
			// Only records the id; loading waits for Start, and an id of zero or less makes
			// LoadCommunication skip the fetch.
			CommunicationId = id;
		}

		public override void Start()
		{
			// The menu is built before base.Start and the load and takes CommunicationId, so Init
			// or a state restore must have set the id by now.
			MenuView = new DetailMenuView(
					this.communicationRepository, 
					this.messenger, 
					MenuSelected.Details, 
					this, 
					CommunicationId);
			base.Start();
			LoadCommunication();
		}

		public override void IsResumed ()
		{
			base.IsResumed ();
			GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("Emergency Detail", AppGlobal.IsOnline());
		}

		public override string Title
		{
			get { return AppGlobal.Resources.GetString("EmergencyDetail"); }
		}

		public int CommunicationId {
			get;
			set;
		}

		/// <summary>
		/// Casts MenuView to the DetailMenuView created in Start, so this works only after Start
		/// has run.
		/// </summary>
		public void SetMenuSelection()
		{
			((DetailMenuView)this.MenuView).SetSelection(MenuSelected.Details);
		}

		protected override void ReloadFromBundle (IMvxBundle state)
		{
			base.ReloadFromBundle (state);
			// The record is read first because the id is taken from it; the bundle holds only the
			// record itself.
			this.Communication = state.Read<Employees.Api.Models.Communication> ();
			this.CommunicationId = Communication.ID;
		}

		protected override void SaveStateToBundle (IMvxBundle bundle)
		{
			base.SaveStateToBundle (bundle);
			bundle.Write (this.Communication);
		}

		#region Commands
		/// <summary>
		/// Binding Menu view model. Needs to expose to the UI as this is a custom navigation bar layout
		/// </summary>
		/// <value>The menu view.</value>
		public IMvxViewModel MenuView {
			get;
			private set;
		}


		public ICommand RefreshData {
			get {
				return new MvxCommand (() => this.LoadCommunication());
			}
		}
		#endregion

		#region Labels
		public string NotificationLabel
		{
			get { return AppGlobal.Resources.GetString("NOTIFICATION"); }
		}

		public string TypeLabel
		{
			get { return AppGlobal.Resources.GetString("Type"); }
		}

		public string PropertyNameLabel
		{
			get { return AppGlobal.Resources.GetString("Property"); }
		}

		public string DistributionChannelLabel
		{
			get { return AppGlobal.Resources.GetString("DistributeVia"); }
		}

		public string DateSentLabel
		{
			get { return AppGlobal.Resources.GetString("DateSent"); }
		}

		public string SenderNameLabel
		{
			get { return AppGlobal.Resources.GetString("Name"); }
		}

		public string SenderPhoneLabel
		{
			get { return AppGlobal.Resources.GetString("Phone"); }
		}

		public string SenderEmailLabel
		{
			get { return AppGlobal.Resources.GetString("Email"); }
		}

		public string SubjectLabel
		{
			get { return AppGlobal.Resources.GetString("Subject"); }
		}

		public string MessageLabel
		{
			get { return AppGlobal.Resources.GetString("Message"); }
		}

		public string SenderLabel
		{
			get { return AppGlobal.Resources.GetString("SENDER"); }
		}

		public string ResponsesLabel
		{
			get { return AppGlobal.Resources.GetString("RESPONSES"); }
		}

		public string RefreshLabel
		{
			get { return AppGlobal.Resources.GetString("Refresh"); }
		}

		public string DistributionChannelText
		{
			get
			{
				// Joins the enabled channels with commas. For example, IsEmail false with IsSms
				// and IsVoice true gives the SMS and Voice strings as "SMS, Voice", and no channel
				// gives an empty string.
				string text = "";
				if (this.communication.IsEmail) text += AppGlobal.Resources.GetString("Email");

				if (this.communication.IsSms) text += ((text.Length > 0) ? ", " : "") + AppGlobal.Resources.GetString("SMS");
				if (this.communication.IsVoice) text += ((text.Length > 0) ? ", " : "") + AppGlobal.Resources.GetString("Voice");

				return text;
			}
		}
		#endregion
		#region ResponseLabels
		public string Response1Label
		{
			get { return AppGlobal.Resources.GetString("Response1"); }
		}

		public string Response2Label
		{
			get { return AppGlobal.Resources.GetString("Response2"); }
		}

		public string Response3Label
		{
			get { return AppGlobal.Resources.GetString("Response3"); }
		}

		public string Response4Label
		{
			get { return AppGlobal.Resources.GetString("Response4"); }
		}

		public string Response5Label
		{
			get { return AppGlobal.Resources.GetString("Response5"); }
		}

		public bool HasResponses
		{
			// True when any of the five responses has text: the bracket is true if one of the
			// first four is non-empty, and the last test covers Response5. For example, only
			// Response3 set gives true, and all five null or empty gives false.
			get { return !(string.IsNullOrEmpty(Communication.Response1) && string.IsNullOrEmpty(Communication.Response2) &&
				string.IsNullOrEmpty(Communication.Response3) && string.IsNullOrEmpty(Communication.Response4)) || !string.IsNullOrEmpty(Communication.Response5); }
		}
		#endregion

		public string StatusLabel
		{
			get { return AppGlobal.Resources.GetString(Communication.StatusText); }
		}

		public string StatusDrawable
		{
			get
			{
				// Completed and Failed map to their own names; every other status falls back to
				// pending_status.
				return Communication.Status == CommunicationStatus.Completed ? "completed_status" : 
					Communication.Status == CommunicationStatus.Failed ? "failed_status" : "pending_status";
			}
		}

		#region Commands
		public ICommand CallSender
		{
			get
			{
				return new MvxCommand(() => {
					// A missing number makes the command do nothing. Otherwise the user sees the
					// number in a confirmation whose OK button shows the localized Call text, and
					// the choice is passed to PerformCall.
					if (string.IsNullOrEmpty(this.Communication.SenderPhone)) return;

					this.userInteraction.Confirm(new ConfirmConfig {
						Message = this.Communication.SenderPhone,
						OkText = this["Call"],
						OnConfirm = PerformCall
					});
				});
			}
		}

		public ICommand EmailSender
		{
			get
			{
				return new MvxCommand(() => {
					if (string.IsNullOrEmpty(this.Communication.SenderEmail)) return;

					this.emailTask.ComposeEmail(this.Communication.SenderEmail, string.Empty, string.Empty, string.Empty, false);
				});
			}
		}
		#endregion

		/// <summary>
		/// Populates the Communication property
		/// </summary>
		void LoadCommunication()
		{
			if (CommunicationId > 0)
			{
				IsLoading = true;
				communicationRepository.GetByID(CommunicationId).ContinueWith(x => {
					// A faulted task leaves the current record in place, but IsLoading is reset in
					// either case.
					if (x != null && !x.IsFaulted)
					{
						Communication = x.Result;
						// Raised here because the Communication setter does not notify for this
						// property.
						RaisePropertyChanged(() => DistributionChannelText);
					}
					IsLoading = false;
				});
			}
		}

		void PerformCall(bool call)
		{
			// False means the user dismissed the confirmation, so no call is placed; the name
			// argument is left empty and only the sender's number is passed.
			if (!call) return;

			phoneCallTask.MakePhoneCall(string.Empty, this.Communication.SenderPhone);
		}
	}
}
