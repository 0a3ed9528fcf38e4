/*
 * Screen for one task of an inspection. Init parses the navigation strings and builds the three
 * commands. Start loads the inspection through the base class and then the task through LoadTask.
 * Photos come in two groups: new ones held in the task model's _attachments array until Submit,
 * and saved ones listed by the task repository and cached as files. Both groups open through
 * OpenFile, whose Remove result runs the matching removal. SaveTask stores the result, then
 * SavePhotos uploads the photos or queues them by online state. Only then does it publish
 * UpdateInspectionMessage and close.
 */
namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.Plugins.PictureChooser;
    using Cirrious.MvvmCross.ViewModels;
    using Newtonsoft.Json;
    using Mellatra.Core.Infrastructure;
    using Mellatra.Core.Message.Inspection;
    using Mellatra.Core.PresentationHints.Inspection;
    using Mellatra.Core.Repositories;
    using Mellatra.Core.Services;
    using Mellatra.Employees.Api.Client.v2Models.Inspections.Args;
    using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
    using Mellatra.Employees.Api.Models;

    /// <summary>
    /// One task of an inspection: its rating, notes and photos, saved with Submit; a work order can be raised from it.
    /// </summary>
    public class InspectionTaskDetailViewModel : BaseInspectionViewModel
    {
        /// <summary>
        /// Passed to the picture chooser as the largest pixel dimension and the JPEG quality
        /// percentage of a new photo.
        /// </summary>
        private const int PhotoMaxPixelDimension = 1024;
        private const int PhotoQuality = 90;

        private readonly IInspectionTaskRepository inspectionTaskRepository;
        private readonly IInspectionTaskAttachmentRepository attachmentRepository;
        private readonly IMvxPictureChooserTask pictureChooserTask;
        /// <summary>
        /// Parsed from JSON in Init; the key for every task and attachment lookup.
        /// </summary>
        private int taskId;
        /// <summary>
        /// Stays 0 when the navigation string is not an integer.
        /// </summary>
        private int displaySectionSequence;
        /// <summary>
        /// Null when no scale definitions were passed; copied onto the task in LoadTask.
        /// </summary>
        private IEnumerable<ScaleDefinitionVM> scaleDefinitions;
        private InspectionTaskViewModel inspectionTask;
        private InspectionTaskVM previousTaskResult;
        /// <summary>
        /// The last list read by getSavedAttachmentsIfExists. OnViewSavedPhoto finds metadata by
        /// file name here, so it is null until that method has run.
        /// </summary>
        private TaskAttachmentMetadataVM[] savedAttachments;

        /// <summary>
        /// Told when the user removes a photo from the viewer.
        /// </summary>
        public IAttachmentDeleteListener attachmentDeleteListener;

        public InspectionTaskDetailViewModel(
            IInspectionRepository inspectionRepository,
            IInspectionTaskRepository inspectionTaskRepository,
            IInspectionTaskAttachmentRepository attachmentRepository,
            IMvxPictureChooserTask pictureChooserTask,
            ISystemServices systemServices)
            : base(inspectionRepository, systemServices)
        {
            this.inspectionTaskRepository = inspectionTaskRepository;
            this.attachmentRepository = attachmentRepository;
            this.pictureChooserTask = pictureChooserTask;
        }

        public void Init(string inspectionId, string taskId, string scaleDefinitions, string sectionTitle, string displaySectionSequence)
        {
            // The base Init runs first so the inspection id and the menu exist before anything
            // else is set.
            this.Init(inspectionId);
            // The value must be JSON, so "42" gives 42; text that is not a JSON number throws.
            this.taskId = JsonConvert.DeserializeObject<int>(taskId);
            this.scaleDefinitions = scaleDefinitions == null
                ? null
                : JsonConvert.DeserializeObject<IEnumerable<ScaleDefinitionVM>>(scaleDefinitions);
            this.SectionTitle = sectionTitle;
            int.TryParse(displaySectionSequence, out this.displaySectionSequence);

            this.SetAttachment = new MvxCommand(this.TakePhoto);
            // The command returns as soon as saving starts; SaveTask handles its own errors.
            this.Submit = new MvxCommand(async () => await this.SaveTask());
            this.CreateWorkOrder = new MvxCommand(this.RaiseWorkOrder);
        }

        public override async void Start()
        {
            // IsLoading is set before base.Start, which also loads the inspection. That load runs
            // on its own and is not awaited here.
            this.IsLoading = true;
            base.Start();

            try
            {
                await this.LoadTask();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Loading task failed TaskID={TaskId}", this.taskId);
                this.DisplayErrorDialog(ex.Message, this["Error"]);
            }

            // Cleared whether loading succeeded or failed.
            this.IsLoading = false;
        }

        public override string Title
        {
            get { return this["Task"].ToUpper(); }
        }

        public string SectionTitle { get; private set; }

        public InspectionTaskViewModel InspectionTask
        {
            get { return this.inspectionTask; }
            private set
            {
                this.inspectionTask = value;
                this.RaisePropertyChanged(() => this.InspectionTask);
            }
        }

        /// <summary>
        /// The result of the same task in the previous inspection (online only; null when there is none).
        /// </summary>
        public InspectionTaskVM PreviousTaskResult
        {
            get { return this.previousTaskResult; }
            // Also raises HasPreviousTaskResult, which is derived from this value.
            private set
            {
                this.previousTaskResult = value;
                this.RaisePropertyChanged(() => this.PreviousTaskResult);
                this.RaisePropertyChanged(() => this.HasPreviousTaskResult);
            }
        }

        public bool HasPreviousTaskResult
        {
            get { return this.previousTaskResult != null; }
        }

        public ICommand SetAttachment { get; private set; }

        public ICommand Submit { get; private set; }

        public ICommand CreateWorkOrder { get; private set; }

        /// <summary>
        /// The photos taken on this screen and not yet saved (slots may be empty).
        /// </summary>
        public FileAttachment[] getAttachmentsIfExists()
        {
            // Returns the live array, so clearing a slot here also drops that photo from what
            // SaveTask uploads.
            return this.inspectionTask == null ? null : this.inspectionTask._attachments;
        }

        /// <summary>
        /// The photos already saved with the task, each fetched into the cache folder when it is not there yet.
        /// </summary>
        public async Task<TaskAttachmentMetadataVM[]> getSavedAttachmentsIfExists()
        {
            // A null list from the repository counts as empty.
            var list = (await this.inspectionTaskRepository.GetAttachments(this.inspectionId, this.taskId)) ?? Enumerable.Empty<TaskAttachmentMetadataVM>();
            var attachments = list.ToArray();

            foreach (var attachment in attachments)
            {
                var path = CachePath(attachment.FileName);
                // Downloads only a file missing from the cache, with a positive id, while online;
                // the others stay missing.
                if (!File.Exists(path) && attachment.AttachmentId > 0 && AppServices.IsOnline)
                {
                    await this.attachmentRepository.Download(attachment.AttachmentId, null, CancellationToken.None, path);
                }
            }

            // Keeps the array even when it is empty, but returns null instead of an empty array,
            // so callers must test for null.
            this.savedAttachments = attachments;
            return attachments.Length > 0 ? attachments : null;
        }

        public async Task<int> getSavedAttachmentsCountAsync()
        {
            // Counts the list without downloading anything; null counts as 0.
            var list = await this.inspectionTaskRepository.GetAttachments(this.inspectionId, this.taskId);
            return list == null ? 0 : list.Count();
        }

        /// <summary>
        /// Opens a photo taken on this screen; the viewer may ask to remove it.
        /// </summary>
        public void OnViewPhoto(int index, string fileName)
        {
            // Removal sets matching slots to null instead of shrinking the array, deletes the
            // cached file and then tells the listener.
            this.OpenFile(fileName, () =>
            {
                var attachments = this.getAttachmentsIfExists();
                if (attachments != null)
                {
                    for (int i = 0; i < attachments.Length; i++)
                    {
                        if (attachments[i] != null && attachments[i].FileName == fileName)
                            attachments[i] = null;
                    }
                }
                File.Delete(CachePath(fileName));
                this.AttachmentDeleted();
            });
        }

        /// <summary>
        /// Opens a photo saved with the task; the viewer may ask to remove it (on the server when online, else at the next sync).
        /// </summary>
        public void OnViewSavedPhoto(int index, string fileName)
        {
            // Looked up before the viewer opens. When savedAttachments was never filled or no name
            // matches, removal does nothing.
            var attachment = this.savedAttachments == null
                ? null
                : this.savedAttachments.FirstOrDefault(x => x.FileName == fileName);

            this.OpenFile(fileName, async () =>
            {
                if (attachment == null)
                    return;

                // Online with a positive id, the server delete goes first, and the local record is
                // force-deleted only when the server reports success. An exception shows an error
                // and the listener is not told.
                if (AppServices.IsOnline && attachment.AttachmentId > 0)
                {
                    try
                    {
                        var result = await this.attachmentRepository.Delete(attachment.AttachmentId);
                        if (result != null && result.Success)
                            this.attachmentRepository.ForceDeleteLocal(attachment.AttachmentId);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Deleting attachment failed AttachmentID={AttachmentId}", attachment.AttachmentId);
                        this.DisplayErrorDialog(ex.Message, this["Error"]);
                        return;
                    }
                }
                else
                {
                    // Offline, or with an id of 0 or less, only the local delete runs.
                    this.attachmentRepository.DeleteLocal(attachment.AttachmentId);
                }

                this.AttachmentDeleted();
            });
        }

        private async Task LoadTask()
        {
            // A null task leaves InspectionTask null, so every command that checks it does
            // nothing.
            var task = await this.inspectionTaskRepository.Get(this.taskId);
            if (task == null)
                return;

            // Section sequence and scale definitions come from navigation, not from the
            // repository.
            task.SectionSequence = this.displaySectionSequence;
            task.ScaleDefinitions = this.scaleDefinitions;
            task.InitialLoad = true;
            task.InitialConversionOfNotApplicable();
            task.Attachments = await this.inspectionTaskRepository.GetAttachments(this.inspectionId, this.taskId);
            task.InitialLoad = false;
            this.InspectionTask = task;

            // The previous result is fetched only online. A failure is logged as a warning, leaves
            // PreviousTaskResult null and does not fail the load.
            if (AppServices.IsOnline)
            {
                try
                {
                    this.PreviousTaskResult = await this.inspectionTaskRepository.GetPreviousTaskResult(this.taskId);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "No previous result for TaskID={TaskId}", this.taskId);
                }
            }
        }

        private void TakePhoto()
        {
            // Does nothing until the task has loaded.
            if (this.inspectionTask == null)
                return;

            // The photo stream goes to the task model; cancelling does nothing.
            this.pictureChooserTask.TakePicture(
                PhotoMaxPixelDimension,
                PhotoQuality,
                stream => this.inspectionTask.OnPhotoReceived(stream),
                () => { });
        }

        private async Task SaveTask()
        {
            var task = this.inspectionTask;
            // Read-only tasks are never saved.
            if (task == null || !task.AllowEdit)
                return;

            this.IsLoading = true;

            try
            {
                // ScaleId is null when no scale is chosen, and Notes is sent as an empty string
                // instead of null.
                var args = new InspectionTaskResultEntryArgs
                {
                    InspectionId = this.inspectionId,
                    InspectionTaskId = task.InspectionTaskId,
                    ScaleId = task.ScaleDefinition == null ? null : (int?)task.ScaleDefinition.ScaleId,
                    RequiresCorrection = task.RequiresCorrection,
                    Notes = task.Notes ?? string.Empty,
                    HasWorkOrderId = task.IsWorkOrderCreated
                };

                // Empty slots are dropped, and a null array counts as no photos.
                var photos = (task._attachments ?? new FileAttachment[0]).Where(x => x != null).ToArray();
                var result = await this.inspectionTaskRepository.UpdateTask(args, CancellationToken.None, photos);

                if (result.IsValid)
                {
                    // Photos are saved and the sync is forced before the update message goes out,
                    // so subscribers reload only after the changes are stored.
                    await this.SavePhotos(task.InspectionTaskId, photos);
                    if (AppServices.IsOnline)
                        await this.inspectionTaskRepository.ForceSync();

                    this.IsLoading = false;
                    AppServices.Messenger.Publish(new UpdateInspectionMessage(this));
                    this.Close(this);
                }
                else
                {
                    this.IsLoading = false;
                    var msg = string.Empty;
                    // Joins the error values one per line, e.g. errors "A" and "B" give "A",
                    // newline, "B", newline.
                    result.Errors.Each(x => msg += x.Value + Environment.NewLine);
                    AppServices.UserDialogService.Alert(msg, this["Save_Error"]);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a photo upload, ends loading and shows the
                // message; the screen stays open.
                this.IsLoading = false;
                Log.Error(ex, "Saving task failed InspectionID={InspectionId} TaskID={TaskId}", this.inspectionId, this.taskId);
                this.DisplayErrorDialog(ex.Message, string.Empty);
            }
        }

        /// <summary>
        /// Sends the new photos to the server when online, else keeps them for the next sync.
        /// </summary>
        private async Task SavePhotos(int inspectionTaskId, FileAttachment[] photos)
        {
            // Each photo is uploaded from the cache folder while online. It is queued with
            // UploadLocal when offline or when the upload returns null or no success.
            foreach (var photo in photos)
            {
                var uploaded = false;
                if (AppServices.IsOnline)
                {
                    var result = await this.attachmentRepository.Upload(inspectionTaskId, CachePath(photo.FileName), null, CancellationToken.None);
                    uploaded = result != null && result.Success;
                }

                if (!uploaded)
                    this.attachmentRepository.UploadLocal(inspectionTaskId, photo.FileName);
            }

            this.inspectionTask.RemoveNewAttachment.Execute(false);
        }

        private void RaiseWorkOrder()
        {
            var task = this.inspectionTask;
            if (task == null || this.Inspection == null)
                return;

            // Instructions put the notes on a new line after the description, e.g. "Leak" and
            // "under sink" become two lines; with no notes only the description is sent.
            // FromInspectionTaskDetail is true here and false on the requires-correction screen.
            this.ChangePresentation(new InspectionTaskCreateWorkOrderHint
            {
                PropertyId = this.Inspection.PropertyID,
                BuildingId = this.Inspection.BuildingID,
                AreaId = task.AreaId,
                Instructions = string.IsNullOrEmpty(task.Notes) ? task.Description : task.Description + Environment.NewLine + task.Notes,
                InspectionTaskId = task.InspectionTaskId,
                DisableAttachments = false,
                FromInspectionTaskDetail = true
            });
        }

        private void OpenFile(string fileName, Action onRemove)
        {
            // A Remove result runs onRemove and an Error result shows a message; any other result
            // does nothing.
            Mvx.Resolve<IFileViewerService>().Open(CachePath(fileName), true, result =>
            {
                if (result == OpenResult.Remove)
                    onRemove();
                else if (result == OpenResult.Error)
                    this.DisplayErrorDialog(this["Error_open_attachment_application"], string.Empty);
            });
        }

        private void AttachmentDeleted()
        {
            // The listener is optional, and its async call is not awaited.
            if (this.attachmentDeleteListener != null)
                this.attachmentDeleteListener.OnAttachmentDeletedAsync();
        }

        /// <summary>
        /// Every photo lives in one cache folder keyed only by file name, so two photos with the
        /// same name share a path.
        /// </summary>
        private static string CachePath(string fileName)
        {
            return $"{Constants.CacheDirectory}/{fileName}";
        }
    }
}
