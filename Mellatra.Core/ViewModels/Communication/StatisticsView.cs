/*
 * View model for the statistics screen of one communication. Init takes the communication id from
 * navigation, and Start builds the detail menu and loads the statistics asynchronously from the
 * repository. The statistics and the id are saved to and restored from the bundle. Setting
 * Statistic raises change notifications for the response visibility flags derived from it, so
 * bound views refresh. Label text comes from localized resources.
 */
using System;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using AS.Google.Analytics.Droid;

namespace Mellatra.Core.ViewModels.Communication
{
    public class StatisticsView
        : BaseViewModel, IMenuViewModel
    {
        readonly ICommunicationRepository communicationRepository;
        /// <summary>
        /// Zero or less means LoadStatistic does nothing.
        /// </summary>
        int communicationId;

        CommunicationStatistics statistic;


        public StatisticsView(ICommunicationRepository repo, ISystemServices systemServices)
            : base(systemServices)
        {
            this.communicationRepository = repo;
        }

        public void Init(BaseViewModel.Navigation nav)
        {
            this.communicationId = nav.Id;
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            this.Statistic = state.Read<CommunicationStatistics>();
            // Reads back the string written by SaveStateToBundle.
            this.communicationId = Convert.ToInt32(state.Data["communicationId"]);
        }

        public override void Start()
        {
            base.Start();
            // Rebuilt on each Start with the current id and this view model; SetMenuSelection
            // depends on it being set here.
            this.MenuView = new DetailMenuView(this.communicationRepository, this.oq.Messenger, MenuSelected.Statistics, this, this.communicationId);
            this.LoadStatistic();
        }

        public override void IsResumed()
        {
            base.IsResumed();
            // Reports a screen view to the analytics tracker, passing the current online state.
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("Emergency Statistics", AppGlobal.IsOnline());
        }

        /// <summary>
        /// The cast succeeds only once Start has assigned a DetailMenuView.
        /// </summary>
        public void SetMenuSelection()
        {
            ((DetailMenuView)this.MenuView).SetSelection(MenuSelected.Statistics);
        }

        public override string Title
        {
            // Uppercases the text returned by the base indexer for the key.
            get { return base["Statistics"].ToUpper(); }
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            bundle.Write(this.statistic);
            bundle.Data["communicationId"] = this.communicationId.ToString();
        }

        public IMvxViewModel MenuView
        {
            get;
            private set;
        }

        public CommunicationStatistics Statistic
        {
            get { return this.statistic; }
            // The visibility flags are computed from this value and raise no notifications of
            // their own, so they are raised here.
            set
            {
                this.statistic = value;
                RaisePropertyChanged(() => this.Statistic);
                RaisePropertyChanged(() => this.Response1Visible);
                RaisePropertyChanged(() => this.Response2Visible);
                RaisePropertyChanged(() => this.Response3Visible);
                RaisePropertyChanged(() => this.Response4Visible);
                RaisePropertyChanged(() => this.Response5Visible);
                RaisePropertyChanged(() => this.ResponsesLabelVisible);
            }
        }

        public string StatisticsLabel
        {
            get { return AppGlobal.Resources.GetString("Statistics").ToUpper(); }
        }

        public string TotalRecipientsLabel
        {
            get { return AppGlobal.Resources.GetString("TotalRecipients"); }
        }

        public string TotalCallsLabel
        {
            get { return AppGlobal.Resources.GetString("TotalCalls"); }
        }

        public string TotalCompletedLabel
        {
            get { return AppGlobal.Resources.GetString("TotalCompleted"); }
        }

        public string TotalFailedLabel
        {
            get { return AppGlobal.Resources.GetString("TotalFailed"); }
        }

        public string TotalPendingLabel
        {
            get { return AppGlobal.Resources.GetString("TotalPending"); }
        }

        public string ResponsesLabel
        {
            get { return AppGlobal.Resources.GetString("RESPONSES"); }
        }

        public string RefreshLabel
        {
            get { return base["Refresh"]; }
        }

        public bool ResponsesLabelVisible
        {
            // False when no response has text, which hides the responses header.
            get { return this.Response1Visible || this.Response2Visible || this.Response3Visible || this.Response4Visible || this.Response5Visible; }
        }

        public bool Response1Visible
        {
            // False while no statistics have loaded.
            get { return this.Statistic != null && this.Statistic.Response1Text != null; }
        }

        public bool Response2Visible
        {
            get { return this.Statistic != null && this.Statistic.Response2Text != null; }
        }

        public bool Response3Visible
        {
            get { return this.Statistic != null && this.Statistic.Response3Text != null; }
        }

        public bool Response4Visible
        {
            get { return this.Statistic != null && this.Statistic.Response4Text != null; }
        }

        public bool Response5Visible
        {
            get { return this.Statistic != null && this.Statistic.Response5Text != null; }
        }

        public ICommand RefreshData
        {
            // Returns a new command on each read, and each one reloads the statistics.
            get { return new MvxCommand(this.LoadStatistic); }
        }

        /// <summary>
        /// IsLoading is set before the request starts and cleared when the task ends. A faulted
        /// task keeps the previous Statistic, but IsLoading is still cleared.
        /// </summary>
        private void LoadStatistic()
        {
            if (this.communicationId > 0)
            {
                IsLoading = true;
                this.communicationRepository.GetStatisticsById(this.communicationId).ContinueWith(x =>
                {
                    if (x != null && !x.IsFaulted)
                        this.Statistic = x.Result;
                    IsLoading = false;
                });
            }
        }
    }
}
