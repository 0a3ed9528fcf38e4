/*
 * Shows the details of one employee recipient and a list of that recipient's calls. Init stores
 * the id from navigation, and Start uses it in DataBind to load the recipient from the repository
 * asynchronously. Each returned call is wrapped in a CommunicationCallViewModel that receives the
 * email, SMS and phone call services. Recipient is written to the state bundle and read back from
 * it, and every resume reports a screen view to analytics.
 */
using AS.Google.Analytics.Droid;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.MvvmCross.Plugins.Email;
using Cirrious.MvvmCross.Plugins.PhoneCall;
using Cheesebaron.MvxPlugins.SMS;
using Cirrious.MvvmCross.ViewModels;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Mellatra.Core.ViewModels.Communication
{
    public class EmployeeRecipientDetailView : BaseViewModel, IRecipientDetailViewModel
    {
        public int RecipientId { get; set; }

        public override string Title
        {
            get { return this["caption_employee"].ToUpper(); }
        }

        private readonly ICommunicationRepository communicationRepository;
        private readonly IMvxComposeEmailTask emailTask;
        private readonly IMvxPhoneCallTask phoneCallTask;
        private readonly ISmsTask smsTask;

        public EmployeeRecipientDetailView(ICommunicationRepository repo, ISystemServices systemServices,
            IMvxComposeEmailTask emailTask, IMvxPhoneCallTask phoneCallTask, ISmsTask smsTask)
            :base(systemServices)
        {
            this.communicationRepository = repo;
            this.emailTask = emailTask;
            this.phoneCallTask = phoneCallTask;
            this.smsTask = smsTask;
        }

        /// <summary>
        /// Only the navigation Id is kept. DataBind reads it later from Start, so Init has to run
        /// first.
        /// </summary>
        public void Init(Navigation nav)
        {
            RecipientId = nav.Id;
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Restores the recipient saved by SaveStateToBundle. RecipientId is not restored here.
            Recipient = state.Read<EmployeeRecipient>();
        }

        public override void Start()
        {
            base.Start();

            // DataBind only starts the load, so Start returns before Recipient and Calls are set.
            DataBind();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            bundle.Write(Recipient);
        }

        public override void IsResumed()
        {
            base.IsResumed();

            // Sends the current online status with each screen view.
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10)
                     .TrackScreenView("Emergency Employee Detail", AppGlobal.IsOnline());
        }

        private EmployeeRecipient  recipient;
        public EmployeeRecipient Recipient
        {
            get { return recipient; }
            set
            {
                recipient = value;
                RaisePropertyChanged(() => Recipient);
            }
        }

        public string RoleLabel
        {
            get { return AppGlobal.Resources.GetString("Role"); }
        }

        private IEnumerable<CommunicationCallViewModel> calls;

        public IEnumerable<CommunicationCallViewModel> Calls
        {
            get { return this.calls; }
            set
            {
                this.calls = value;
                RaisePropertyChanged(() => Calls);
            }
        }

        void DataBind()
        {
            // IsLoading stays true until the continuation below clears it, on success and on
            // failure alike.
            IsLoading = true;

            communicationRepository
                .GetEmployeeRecipient(RecipientId)
                .ContinueWith(x =>
                {
                    // A faulted, cancelled or null result shows the error dialog. Result is read
                    // only after faults and cancellation are ruled out, so it cannot rethrow here.
                    if (x != null && !x.IsFaulted && !x.IsCanceled && x.Result != null)
                    {
                        this.Recipient = x.Result;
                        // Select is deferred, so each enumeration of Calls builds new view models.
                        // For example, a recipient with three calls yields three wrappers each
                        // time.
                        this.Calls = Recipient.Calls.Select(y => new CommunicationCallViewModel(y, Recipient,
                            systemServices,
                            this.emailTask, this.smsTask, this.phoneCallTask));
                    }
                    else
                        DisplayErrorDialog(this["ServerError"], this["Error"]);

                    // Runs after either branch, so the loading state always ends.
                    IsLoading = false;
                });
        }
    }
}
