/*
 * Detail screen for an inspection task marked as needing correction. Start and GetAttachmentsAsync
 * both go through EnsureLoaded, which shares one load task, so the repository is asked once and
 * again only after a failure. The Task setter refreshes HasAttachments and CanMakeCorrection. A
 * photo is downloaded into the cache folder when first opened. MakeCorrection navigates to work
 * order creation using the task's area location.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.PresentationHints.Inspection;
using Mellatra.Core.Repositories;
using Mellatra.Core.Services;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Mellatra.Core.ViewModels.Inspection.Overview
{
    /// <summary>
    /// A task that an inspection found in need of correction: what was found, its photos, and the corrective work order.
    /// </summary>
    public class RequiresCorrectionTaskDetailVM : BaseViewModel
    {
        private readonly IInspectionRepository inspectionRepository;
        private readonly IInspectionTaskAttachmentRepository attachmentRepository;
        private readonly IAreaRepository areaRepository;
        private int inspectionTaskId;
        private RequiresCorrectionTaskVM task;
        private Task loading;

        public RequiresCorrectionTaskDetailVM(
            IInspectionRepository inspectionRepository,
            IInspectionTaskAttachmentRepository attachmentRepository,
            IAreaRepository areaRepository,
            ISystemServices systemServices)
            : base(systemServices)
        {
            this.inspectionRepository = inspectionRepository;
            this.attachmentRepository = attachmentRepository;
            this.areaRepository = areaRepository;
        }

        public void Init(string inspectionTaskId, string DateCompleted)
        {
            // An id that does not parse leaves 0; DateCompleted is kept exactly as passed.
            int.TryParse(inspectionTaskId, out this.inspectionTaskId);
            this.DateCompleted = DateCompleted;
            this.MakeCorrection = new MvxCommand(this.RaiseWorkOrder);
        }

        public override async void Start()
        {
            base.Start();
            // Loading is shown only after base.Start has run.
            this.IsLoading = true;
            try
            {
                await this.EnsureLoaded();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Loading requires-correction task failed TaskID={TaskId}", this.inspectionTaskId);
                this.DisplayErrorDialog(ex.Message, this["Error"]);
            }
            this.IsLoading = false;
        }

        public override string Title
        {
            get { return this["Details"].ToUpper(); }
        }

        public string DateCompleted { get; private set; }

        public RequiresCorrectionTaskVM Task
        {
            get { return this.task; }
            private set
            {
                this.task = value;
                // HasAttachments and CanMakeCorrection are derived from the task, so they are
                // raised with it.
                this.RaisePropertyChanged(() => this.Task);
                this.RaisePropertyChanged(() => this.HasAttachments);
                this.RaisePropertyChanged(() => this.CanMakeCorrection);
            }
        }

        public bool HasAttachments
        {
            get { return this.task != null && this.task.Attachments != null && this.task.Attachments.Any(); }
        }

        /// <summary>
        /// True while no work order has been raised for the task.
        /// </summary>
        public bool CanMakeCorrection
        {
            // A null WorkOrderId means no work order yet; once one is set, MakeCorrection does
            // nothing.
            get { return this.task != null && !this.task.WorkOrderId.HasValue; }
        }

        public ICommand MakeCorrection { get; private set; }

        public async Task<TaskAttachmentMetadataVM[]> GetAttachmentsAsync()
        {
            // Waits on the shared load, so a call made before Start finishes does not fetch a
            // second time. Returns an empty array, never null.
            await this.EnsureLoaded();
            return this.HasAttachments ? this.task.Attachments.ToArray() : new TaskAttachmentMetadataVM[0];
        }

        /// <summary>
        /// Opens a photo of the task, fetching it into the cache folder first when needed.
        /// </summary>
        public async void DisplayAttachment(TaskAttachmentMetadataVM attachment)
        {
            if (attachment == null)
                return;

            var path = $"{Constants.CacheDirectory}/{attachment.FileName}";
            try
            {
                // Downloads only when the file is not already cached, whatever the online state. A
                // failed download lands in the catch below and shows the download error.
                if (!File.Exists(path))
                {
                    this.IsLoading = true;
                    await this.attachmentRepository.Download(attachment.AttachmentId, null, CancellationToken.None, path);
                    this.IsLoading = false;
                }

                // Opens without any removal handling, unlike the task detail screen.
                Mvx.Resolve<IFileViewerService>().Open(path, false, result =>
                {
                    if (result == OpenResult.Error)
                        this.DisplayErrorDialog(this["Error_open_attachment_application"], string.Empty);
                });
            }
            catch (Exception ex)
            {
                this.IsLoading = false;
                Log.Error(ex, "Opening attachment failed AttachmentID={AttachmentId}", attachment.AttachmentId);
                this.DisplayErrorDialog(this["error_download_image"], string.Empty);
            }
        }

        private Task EnsureLoaded()
        {
            // A load that is running, finished or cancelled is reused. Only a faulted one is
            // replaced, so the next call retries.
            if (this.loading == null || this.loading.IsFaulted)
                this.loading = this.Load();
            return this.loading;
        }

        private async Task Load()
        {
            // A null result leaves Task null, which makes HasAttachments and CanMakeCorrection
            // false.
            this.Task = await this.inspectionRepository.GetRequiresCorrectionTask(this.inspectionTaskId);
        }

        private void RaiseWorkOrder()
        {
            if (!this.CanMakeCorrection)
                return;

            // When no location is found, the property and building ids are sent as 0.
            var location = this.areaRepository.GetTaskLocation(this.task.AreaId);
            this.ChangePresentation(new InspectionTaskCreateWorkOrderHint
            {
                PropertyId = location == null ? 0 : location.PropertyId,
                BuildingId = location == null ? 0 : location.BuildingId,
                AreaId = this.task.AreaId,
                Instructions = string.IsNullOrEmpty(this.task.Notes) ? this.task.Description : this.task.Description + Environment.NewLine + this.task.Notes,
                InspectionTaskId = this.task.InspectionTaskId,
                DisableAttachments = false,
                FromInspectionTaskDetail = false
            });
        }
    }
}
