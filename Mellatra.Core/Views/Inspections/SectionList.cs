/*
 * Row view model for one inspection template section, showing its progress and correction state.
 * Each setter assigns and notifies only when the value changes, and it also raises the names of
 * the derived properties that read it. Status is derived from TaskCountIncludingNA and
 * CompletedTasksCount, and the colour properties map Status or RequiresCorrectionCount to keys of
 * the colour theme provider.
 */
using Cirrious.CrossCore.UI;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.Views.Inspections
{
    public class SectionList : MvxViewModel
    {
        /// <summary>
        /// Status never returns Unknown; the colour getters map it like Unstarted.
        /// </summary>
        public enum CompletionStatus
        {
            Unknown,
            Unstarted,
            Started,
            Finished
        }

        /// <summary>
        /// Readonly and left null, so ColorThemeProvider resolves the provider from the MvvmCross
        /// container on each colour read.
        /// </summary>
        private readonly Infrastructure.IColorThemeProvider _colorThemeProvider = null;
        private Infrastructure.IColorThemeProvider ColorThemeProvider
        {
            get { return _colorThemeProvider ?? Cirrious.CrossCore.Mvx.Resolve<Infrastructure.IColorThemeProvider>(); }
        }

        private int _templateId;
        public int TemplateId
        {
            get { return _templateId; }
            set
            {
                if (_templateId != value)
                {
                    _templateId = value;
                    RaisePropertyChanged("TemplateId");
                }
            }
        }

        private int _templateSectionId;
        public int TemplateSectionId
        {
            get { return _templateSectionId; }
            set
            {
                if (_templateSectionId != value)
                {
                    _templateSectionId = value;
                    RaisePropertyChanged("TemplateSectionId");
                }
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        private int _sequence;
        public int Sequence
        {
            get { return _sequence; }
            set
            {
                if (_sequence != value)
                {
                    _sequence = value;
                    RaisePropertyChanged("Sequence");
                }
            }
        }

        private int? _totalSectionScore;
        public int? TotalSectionScore
        {
            get { return _totalSectionScore; }
            set
            {
                if (_totalSectionScore != value)
                {
                    _totalSectionScore = value;
                    RaisePropertyChanged("TotalSectionScore");
                }
            }
        }

        private int _requiresCorrectionCount;
        public int RequiresCorrectionCount
        {
            get { return _requiresCorrectionCount; }
            set
            {
                if (_requiresCorrectionCount != value)
                {
                    _requiresCorrectionCount = value;
                    RaisePropertyChanged("RequiresCorrectionCount");
                    RaisePropertyChanged("CorrectionColour");
                    RaisePropertyChanged("CorrectionColourBg");
                }
            }
        }

        /// <summary>
        /// Nullable so that an unset count reads as 0, while the first assignment of 0 still raises
        /// notifications, because null != 0.
        /// </summary>
        private int? _tasksCount = null;
        public int TasksCount
        {
            get { return _tasksCount ?? 0; }
            set
            {
                if (_tasksCount != value)
                {
                    _tasksCount = value;
                    RaisePropertyChanged("TasksCount");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("StatusColour");
                    RaisePropertyChanged("StatusColourBg");
                }
            }
        }

        /// <summary>
        /// Same nullable pattern as _tasksCount: it reads as 0 until set, and its first assignment
        /// always notifies.
        /// </summary>
        private int? _completedTasksCount = null;
        public int CompletedTasksCount
        {
            get { return _completedTasksCount ?? 0; }
            set
            {
                if (_completedTasksCount != value)
                {
                    _completedTasksCount = value;
                    RaisePropertyChanged("CompletedTasksCount");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("StatusColour");
                    RaisePropertyChanged("StatusColourBg");
                }
            }
        }

        private int taskCountIncludingNA;
        public int TaskCountIncludingNA
        {
            get { return taskCountIncludingNA; }
            set
            {
                if (taskCountIncludingNA != value)
                {
                    taskCountIncludingNA = value;
                    RaisePropertyChanged("TaskCountIncludingNA");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("StatusColour");
                    RaisePropertyChanged("StatusColourBg");
                }
            }
        }

        public CompletionStatus Status
        {
            get
            {
                // A section with no tasks, or with none completed, is unstarted. 2 of 5 gives
                // Started and 5 of 5 gives Finished.
                if (TaskCountIncludingNA == 0 || CompletedTasksCount == 0)
                    return CompletionStatus.Unstarted;
                if (CompletedTasksCount == 0)
                    return CompletionStatus.Unstarted;
                if (TaskCountIncludingNA == CompletedTasksCount)
                    return CompletionStatus.Finished;

                return CompletionStatus.Started;
            }
        }

        public MvxColor StatusColour
        {
            get
            {
                // Finished falls to the default branch and shares the started foreground colour;
                // only the background tells them apart.
                switch (Status)
                {
                    case CompletionStatus.Unknown:
                    case CompletionStatus.Unstarted:
                        return ColorThemeProvider["pi.status-unstarted"];
                    case CompletionStatus.Started:
                        return ColorThemeProvider["pi.status-started"];
                    default:
                        return ColorThemeProvider["pi.status-started"];
                }
            }
        }

        /// <summary>
        /// Unstarted and Unknown both reach the default branch and take the unstarted background.
        /// </summary>
        public MvxColor StatusColourBg
        {
            get
            {
                switch (Status)
                {
                    case CompletionStatus.Started:
                        return ColorThemeProvider["pi.status-started-bg"];
                    case CompletionStatus.Finished:
                        return ColorThemeProvider["pi.status-finished-bg"];
                    default:
                        return ColorThemeProvider["pi.status-unstarted-bg"];
                }
            }
        }

        public MvxColor CorrectionColour
        {
            get
            {
                // Any positive count of tasks needing correction selects the required colour; only
                // zero selects the other.
                return RequiresCorrectionCount == 0 ? ColorThemeProvider["pi.correction-not-required"] : ColorThemeProvider["pi.correction-required"];
            }
        }

        public MvxColor CorrectionColourBg
        {
            get
            {
                return RequiresCorrectionCount == 0 ? ColorThemeProvider["pi.correction-not-required-bg"] : ColorThemeProvider["pi.correction-required-bg"];
            }
        }
    }
}
