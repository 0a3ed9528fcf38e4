/*
 * Presents one inspection section as a list row, formatting its position and task count from the
 * assigned SectionItem, which must be set before those texts are read.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Views.Inspections;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class SectionListItemViewModel : BaseViewModel
    {
        private SectionList sectionItem;

        public SectionListItemViewModel(ISystemServices systemServices) : base(systemServices)
        {
        }

        public SectionList SectionItem
        {
            get { return sectionItem; }
            set
            {
                sectionItem = value;
                RaisePropertyChanged(() => SectionItem);
            }
        }

        public int DisplaySequence { get; set; }

        public string TemplateWithSequence
        {
            // A DisplaySequence of 3 gives "3. " followed by the section title.
            get { return string.Format("{0}. {1}", DisplaySequence, sectionItem.Title); }
        }

        public string TotalNumOfTasks
        {
            // Fills the localised "TotalNumOfTasks" format string with the section's task count.
            get { return string.Format(this["TotalNumOfTasks"], sectionItem.TasksCount); }
        }
    }
}
