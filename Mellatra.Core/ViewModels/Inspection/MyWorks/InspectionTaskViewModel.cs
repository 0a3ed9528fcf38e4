/*
 * Holds the state of one inspection task as it is rated and documented, and exposes it to bindings
 * through property-change notifications. Rating is the centre: -1 means not set, -2 means not
 * applicable, and any other value is looked up in ScaleDefinitions to derive the description,
 * whether a correction is forced, and what can be edited. Photos arrive through OnPhotoReceived,
 * are written to the cache directory, and fill a fixed array of five slots kept apart from the
 * attachments that already exist. Setting Rating or ScaleDefinitions raises notifications for
 * every derived property, and InitialLoad suppresses the correction check while data is first
 * being loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Acr.IO;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
	public class InspectionTaskViewModel : MvxViewModel
    {
		/// <summary>
		/// Sentinel ratings: -2 pairs with the scale definition whose Value is null, and -1 marks a
		/// task that has not been rated yet.
		/// </summary>
		public const int RatingNotApplicable=-2;
		public const int RatingNotSet=-1;
		/// <summary>
		/// New photos not yet sent; null until the first photo, then five slots that are filled
		/// from the front.
		/// </summary>
		public FileAttachment[] _attachments = null;
		private int? _rating;
		private bool requiresCorrection;
		private int? scaleId;
		private string _description;
		private int _inspectionTaskId;
        private string _notes;
		private int _areaId;
		private int _sectionSequence;
		private int _taskSequence;
		private int _templateSectionId;
		private int scheduleAreaId;
		private int _weight; 
		private IEnumerable<TaskAttachmentMetadataVM> _existingAttachments;
		private IEnumerable<ScaleDefinitionVM> _scaleDefinitions;
		private string _templateSectionTitle;

		public bool AllowEdit
		{
			get
			{
				// Nullable Equals(null) is true when Rating has no value, so editing needs a
				// rating that is neither null nor -1; -2 (not applicable) still allows editing.
				return !Rating.Equals(InspectionTaskViewModel.RatingNotSet) && !Rating.Equals(null);
			}
		}

		public bool NotApplicable
		{
			get { return Rating == InspectionTaskViewModel.RatingNotApplicable; }
		}

		public bool AllowNewAttachment
		{
			// HasAttachment means the five-photo limit is reached, so a new photo is allowed only
			// while the task is rated and below that limit.
			get { return !HasAttachment && AllowEdit; }
		}

		public int? Rating
		{
			get { return _rating; }
			set
			{
				if (_rating != value)
				{
					_rating = value;
					// While InitialLoad is true, RequiresCorrection keeps its loaded value instead
					// of being recomputed from the scale.
					if (!InitialLoad) DetermineRatingRequiresCorrection();
					// Clearing the rating to null also clears the notes, the correction flag and
					// any new photos through ResetData.
					if (!value.HasValue) ResetData.Execute(null);
					RaisePropertyChanged(() => Rating);
					RaisePropertyChanged(() => AllowEdit);
					RaisePropertyChanged(() => NotApplicable);
					RaisePropertyChanged(() => ScaleDefinition);
					RaisePropertyChanged(() => RequiresCorrection);
					RaisePropertyChanged(() => RequiresCorrectionEditable);
					RaisePropertyChanged(() => ScaleId);
					RaisePropertyChanged(() => AllowNewAttachment);
					RaisePropertyChanged(() => ScaleDefinitionDescription);
				}
			}
		}

		public bool RequiresCorrection
		{
			get { return requiresCorrection; }
			set
			{
				if (requiresCorrection != value)
				{
					requiresCorrection = value;
					RaisePropertyChanged(() => RequiresCorrection);
				}
			}
		}

		public bool RequiresCorrectionEditable
		{
			get
			{
				// Once a work order exists (WorkOrderId is not -1) the flag is locked, as it is
				// for an unset rating.
				if (Rating == InspectionTaskViewModel.RatingNotSet || Rating == null || WorkOrderId != -1)
				{
					return false;
				}
				if (ScaleDefinitions != null && Rating.HasValue)
				{
					// A rating whose definition is a failure forces a correction, so the user
					// cannot untick it; for example, rating 1 mapped to a failure definition
					// returns false.
					var rating_def = ScaleDefinitions.FirstOrDefault(x => x.Value == Rating);
					return (rating_def == null || !rating_def.IsFailure);
				}
				return true;
			}
		}

		public ScaleDefinitionVM ScaleDefinition
		{
			get
			{
				if (!Rating.HasValue) return null;
				if (ScaleDefinitions == null) return null;
				// Not applicable maps to the single definition without a Value; SingleOrDefault
				// throws if more than one definition matches.
				return Rating == InspectionTaskViewModel.RatingNotApplicable ? ScaleDefinitions.SingleOrDefault(ratingDefinition => !ratingDefinition.Value.HasValue) :
					ScaleDefinitions.SingleOrDefault(ratingDefinition => ratingDefinition.Value == Rating);
			}
		}

		public string ScaleDefinitionDescription
		{
			get
			{
				if (ScaleDefinition == null) return string.Empty;
				if (!Rating.HasValue) return string.Empty;

				return ScaleDefinition.Text;
			}
		}

		public string SectionTaskSequenceText
		{
			get
			{
				return string.Format("{0}.{1}", SectionSequence, TaskSequence);
			}
		}

		public string SectionTaskTitle
		{
			get
			{
				return string.Format("{0} {1}", SectionTaskSequenceText, Description);
			}
		}

		public int? Scale
		{
			// Counts only definitions that have a Value, so values 1, 2, 3 plus a null
			// not-applicable entry give a scale of 3.
			get => ScaleDefinitions == null ? (int?)null : ScaleDefinitions.Count(entry => entry.Value.HasValue);
		}

		public int? ScaleId
		{
			get { return scaleId; }
			set
			{
				scaleId = value;
				RaisePropertyChanged(() => ScaleId);
			}
		}

		public bool HasNewAttachment
		{
			get { return _attachments != null; }
		}

		public bool HasAttachment
		{
			// True once five attachments exist, counting either the existing ones or the non-null
			// new ones; four photos give false and the fifth gives true.
			get { return (Attachments != null && Attachments.Count() > ATTACHMENT_SIZE - 1) || (_attachments != null && RemoveNullElementsFromArray(_attachments).Count() > ATTACHMENT_SIZE-1); }
		}

		public string AttachmentName
		{
			get
			{
				if (!HasAttachment) return string.Empty;

				// New photos take precedence over existing attachments when choosing the name to
				// show.
				return _attachments != null ? _attachments[0].FileName : Attachments.First().FileName;
			}
		}

		public FileAttachment[] GetAttachments
		{
			get
			{
				if (!HasNewAttachment) return null;

				// Returns the new photos packed without empty slots, or null when there are none.
				return RemoveNullElementsFromArray(_attachments);
			}
		}

		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					RaisePropertyChanged(() => Description);
				}
			}
		}

		public int InspectionTaskId
		{
			get { return _inspectionTaskId; }
			set
			{
				if (_inspectionTaskId != value)
				{
					_inspectionTaskId = value;
					RaisePropertyChanged(() => InspectionTaskId);
				}
			}
		}

        public string Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                RaisePropertyChanged(() => Notes);
            }
        }

		public int AreaId
		{
			get { return _areaId; }
			set
			{
				if (_areaId != value)
				{
					_areaId = value;
					// Raises a change for the name "ScheduleAreaId", not for AreaId.
					RaisePropertyChanged("ScheduleAreaId");
				}
			}
		}

		public int SectionSequence
		{
			get { return _sectionSequence; }
			set
			{
				if (_sectionSequence != value)
				{
					_sectionSequence = value;
					RaisePropertyChanged(() => SectionSequence);
					RaisePropertyChanged(() => SectionTaskSequenceText);
					RaisePropertyChanged(() => SectionTaskTitle);
				}
			}
		}

		public int TaskSequence
		{
			get { return _taskSequence; }
			set
			{
				if (_taskSequence != value)
				{
					_taskSequence = value;
					RaisePropertyChanged(() => TaskSequence);
				}
			}
		}

		public int TemplateSectionId
		{
			get { return _templateSectionId; }
			set
			{
				if (_templateSectionId != value)
				{
					_templateSectionId = value;
					RaisePropertyChanged(() => TemplateSectionId);
				}
			}
		}

		/// <summary>
		/// Used as ScheudleAreaId by bindings; this setter notifies on every assignment, even when
		/// the value is unchanged.
		/// </summary>
		public int ScheudleAreaId
		{
			get { return scheduleAreaId; }
			set
			{
				scheduleAreaId = value;
				RaisePropertyChanged(() => ScheudleAreaId);
			}
		}

		public int Weight
		{
			get { return _weight; }
			set
			{
				if (_weight != value)
				{
					_weight = value;
					RaisePropertyChanged(() => SectionSequence);
				}
			}
		}

		public IEnumerable<TaskAttachmentMetadataVM> Attachments
		{
			get { return _existingAttachments; }
			set {
				_existingAttachments = value;
				RaisePropertyChanged(() => Attachments);
				RaisePropertyChanged(() => AttachmentName);
				RaisePropertyChanged(() => HasAttachment);
				RaisePropertyChanged(() => AllowNewAttachment);
			}
		}

		public IEnumerable<ScaleDefinitionVM> ScaleDefinitions
		{
			get { return _scaleDefinitions; }
			set
			{
				// Every rating-derived property depends on the definitions, so all of them are
				// refreshed when the scale arrives.
				_scaleDefinitions = value;
				
				RaisePropertyChanged(() => ScaleDefinitionDescription);
				RaisePropertyChanged(() => ScaleDefinitions);
				RaisePropertyChanged(() => ScaleDefinition);
				RaisePropertyChanged(() => RequiresCorrectionEditable);
				RaisePropertyChanged(() => RequiresCorrection);
				RaisePropertyChanged(() => ScaleDefinition);
				RaisePropertyChanged(() => NotApplicable);
				RaisePropertyChanged(() => AllowEdit);
				RaisePropertyChanged(() => Rating);
				RaisePropertyChanged(() => ScaleId);
				RaisePropertyChanged(() => Scale);
			}
		}

		/// <summary>
		/// -1 means no work order has been created for this task.
		/// </summary>
		private int workOrderId = -1;
		public int WorkOrderId
		{
			get
			{
				return workOrderId;
			}
			set
			{
				this.workOrderId = value;
				RaisePropertyChanged(() => WorkOrderId);
			}
		}

		public bool IsWorkOrderCreated
		{
			get
			{
				return WorkOrderId != -1;
			}
		}

		public string TemplateSectionTitle
        {
			get { return _templateSectionTitle; }
			set
            {
				// Null assignments are ignored, so the previous title is kept.
				if (value != null)
				{
					this._templateSectionTitle = value;
					RaisePropertyChanged(() => TemplateSectionTitle);
				}
			}
        }

		public ICommand RemoveNewAttachment
		{
			get { return new MvxCommand<bool>(_removeNewAttachments); }
		}

		/// <summary>
		/// With removePrevious true, the existing attachments are also replaced by an empty
		/// sequence, which goes through the Attachments setter and its notifications.
		/// </summary>
		private void _removeNewAttachments(bool removePrevious)
		{
			_attachments = null;
			if (removePrevious) Attachments = Enumerable.Empty<TaskAttachmentMetadataVM>();
			RaisePropertyChanged(() => Attachments);
			RaisePropertyChanged(() => HasNewAttachment);
		}

		public ICommand ResetData
		{
			get { return new MvxCommand(_resetData); }
		}

		private void _resetData()
		{
			Notes = string.Empty;
			RequiresCorrection = false;
			_removeNewAttachments(false);
		}

		protected IFileSystem FileSystem
		{
			// Falls back to resolving IFileSystem from the Mvx container when no instance is held.
			get { return _fileSystem ?? Mvx.Resolve<IFileSystem>(); }
		}


		public InspectionTaskViewModel()
		{

		}

		/// <summary>
		/// Starts true; while it stays true, Rating changes do not recompute RequiresCorrection.
		/// </summary>
		public bool InitialLoad = true;
		
		readonly IFileSystem _fileSystem = null;

		private static int ATTACHMENT_SIZE = 5;
		public void OnPhotoReceived(Stream stream)
		{
			// The file name carries a timestamp down to the second, and a file that already has
			// that name is deleted before the new one is written.
			string fileName = $"{Constants.CacheDirectory}/Peltatix_{(DateTime.Now):yyyyMMddhhmmss}.jpg";
			var file = FileSystem.GetFile(fileName);
			if (file.Exists) file.Delete();

			using (var fileStream = file.Create()) stream.CopyTo(fileStream);

			// Fetches the file again after writing so that Name and Length describe the stored
			// content.
			file = FileSystem.GetFile(fileName); 

			if (_attachments == null) _attachments = getEmptyFileAttachmentArray();

			// The photo goes into the first empty slot.
			int attachmentNumber = GetFileAttachmentNumbers();
			_attachments[attachmentNumber] = new FileAttachment { FileName = file.Name, FileSize = file.Length };

			RaisePropertyChanged(() => AttachmentName);
			RaisePropertyChanged(() => HasAttachment);
			RaisePropertyChanged(() => HasNewAttachment);
			RaisePropertyChanged(() => AllowNewAttachment);
		}

		private int GetFileAttachmentNumbers()
		{
			// Returns the index of the first null slot, or the array length when every slot is
			// filled.
			for(int i =0;i< _attachments.Length;i++)
			{
				if (_attachments[i] == null) return i;
			}
			return _attachments.Length;
		}

		/// <summary>
		/// Keeps the non-null entries in order, so [a, null, b, null, null] becomes [a, b]; a null
		/// array gives null.
		/// </summary>
		private FileAttachment[] RemoveNullElementsFromArray(FileAttachment[] attachments)
		{
			if (attachments == null) return null;
			var newSet = new List<FileAttachment>();
			for(int i = 0; i < attachments.Length; i++)
			{
				if (attachments[i] != null)
				{
					newSet.Add(attachments[i]);
				}
			}
			var result = new FileAttachment[newSet.Count];

			for(int i = 0; i < result.Length; i++)
			{
				result[i] = newSet.ElementAt(i);
			}
			return result;
		}

		private FileAttachment[] getEmptyFileAttachmentArray()
		{
			return new FileAttachment[5] { null, null, null, null, null};
		}

		public void InitialConversionOfNotApplicable()
		{
			// A task with no rating but a positive ScaleId is read as not applicable; for example,
			// Rating null and ScaleId 4 give -2, and ScaleId 0 leaves the rating null.
			Rating = Rating.HasValue || ScaleId == null || ScaleId <= 0 ? Rating : RatingNotApplicable;			
		}

		/// <summary>
		/// ScaleDefinitions must be assigned before this is called; when no valued definition
		/// matches, as for -1 or -2, RequiresCorrection is left unchanged.
		/// </summary>
		public void DetermineRatingRequiresCorrection()
		{
			var ratingDef = ScaleDefinitions.FirstOrDefault(x => x.Value.HasValue && x.Value == Rating);
			if (ratingDef == null) return;
			RequiresCorrection = ratingDef.IsFailure;
		}
    }
}
