namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    using System;
    using System.Threading.Tasks;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;
    using Mellatra.Core.Infrastructure;
    using Mellatra.Core.Message.Inspection;
    using Mellatra.Core.Repositories;

    /// <summary>
    /// Base of the screens of one inspection: keeps its id, loads it and lets the screens finish binding.
    /// Its menu (details, history, tasks and the actions) is the inspection menu of the screen.
    /// </summary>
    public abstract class BaseInspectionViewModel : BaseViewModel, IMenuViewModel
    {
        protected int inspectionId;
        protected Views.Inspections.Inspection inspection;
        protected IInspectionRepository inspectionRepository;
        protected MvxSubscriptionToken updateInspectionToken;

        protected BaseInspectionViewModel(IInspectionRepository inspectionRepository, ISystemServices systemServices)
            : base(systemServices)
        {
            this.inspectionRepository = inspectionRepository;
        }

        public Views.Inspections.Inspection Inspection
        {
            get { return this.inspection; }
        }

        public IMvxViewModel MenuView { get; private set; }

        /// <summary>
        /// A non-numeric id leaves inspectionId at 0. The menu is built after parsing so it gets
        /// the parsed id.
        /// </summary>
        public void Init(string inspectionId)
        {
            int id;
            if (int.TryParse(inspectionId, out id))
                this.inspectionId = id;
            this.MenuView = new PropertyInspectionMenuViewModel(this.inspectionRepository, this._systemServices.Messenger, this.inspectionId, this);
        }

        public virtual void SetMenuSelection()
        {
        }

        public override async void Start()
        {
            base.Start();

            try
            {
                // Screens finish binding only when the inspection was found. On failure the error
                // is logged and the loading state cleared.
                if (await this.FetchInspection() != null)
                    await this.FinishBindingInspection();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Loading the inspection failed InspectionID={InspectionId}", this.inspectionId);
                this.IsLoading = false;
            }
        }

        /// <summary>
        /// Reads the inspection from the repository and keeps it.
        /// </summary>
        protected async Task<Views.Inspections.Inspection> FetchInspection()
        {
            this.inspection = await this.inspectionRepository.GetInspection(this.inspectionId);
            var menu = this.MenuView as PropertyInspectionMenuViewModel;
            // Only a PropertyInspectionMenuViewModel menu is bound, and only to an existing
            // inspection. The change is raised even for null so bound views clear.
            if (menu != null && this.inspection != null)
                menu.BindInspection(this.inspection);
            this.RaisePropertyChanged(() => this.Inspection);
            return this.inspection;
        }

        /// <summary>
        /// Called once the inspection is loaded; the screens add their own binding.
        /// </summary>
        protected virtual Task FinishBindingInspection()
        {
            this.RaisePropertyChanged(() => this.Inspection);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called when another screen has changed the inspection.
        /// </summary>
        protected virtual async Task UpdateInspection(UpdateInspectionMessage msg)
        {
            // Same steps as Start, but exceptions reach the caller.
            if (await this.FetchInspection() != null)
                await this.FinishBindingInspection();
        }
    }
}
