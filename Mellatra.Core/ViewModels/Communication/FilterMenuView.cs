/*
 * Drives a filter menu with a property picker and a subject text, and broadcasts the chosen filter
 * as a FilterMessage through the MvvmCross messenger to any subscribed lists. The property list
 * for the emergency module is fetched as soon as the view is constructed, with an "all properties"
 * entry of ID 0 put first. The chosen property ID is also kept in AppGlobal.SelectedPropertyID, so
 * the next menu that is built starts on the same property.
 */
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mellatra.Core.ViewModels.Communication
{
    public class FilterMenuView : BaseViewModel
    {
        #region Properties

        List<GenericListView> properties;
        private IMvxMessenger messenger;
        string subject;

        private readonly IAreaRepository areaRepository;
        /// <summary>
        /// Shared ID 0 entry meaning no property filter; it is both the fallback selection and the
        /// value Reset returns to.
        /// </summary>
        private GenericListView allProperty = new GenericListView() {ID=0, Name = AppGlobal.Resources.GetString("AllProperties") };
        public FilterMenuView(IAreaRepository repo, IMvxMessenger messenger)
        {
            this.areaRepository = repo;
            this.messenger = messenger;
            // Loading starts in the constructor, so Properties and SelectedProperty stay null
            // until the fetch completes.
            LoadProperties();
        }

        public List<GenericListView> Properties
        {
            get { return properties; }
            set
            {
                properties = value;

                RaisePropertyChanged(() => Properties);
            }
        }

        private GenericListView selectedProperty;

        public GenericListView SelectedProperty
        {
            get { return selectedProperty; }
            set
            {
                selectedProperty = value;

                RaisePropertyChanged(() => SelectedProperty);
            }
        }

        public string Subject
        {
            get { return subject; }
            set
            {
                subject = value;

                RaisePropertyChanged(() => Subject);
            }
        }

        public string SubjectLabel
        {
            get { return AppGlobal.Resources.GetString("Subject"); }
        }

        public string PropertyLabel
        {
            get { return AppGlobal.Resources.GetString("Property"); }
        }

        public string ApplyLabel
        {
            get { return AppGlobal.Resources.GetString("Search").ToUpper(); }
        }

        public string ResetLabel
        {
            get { return AppGlobal.Resources.GetString("RESET"); }
        }

        public string FilterByLabel
        {
            get { return AppGlobal.Resources.GetString("FilterBy"); }
        }

        #endregion Properties

        #region Commands

        public IMvxCommand Apply
        {
            get { return new MvxCommand(OnApplyClick); }
        }

        public IMvxCommand Reset
        {
            get { return new MvxCommand(OnResetClick); }
        }
        #endregion Commands

        #region Private Methods

        private void OnApplyClick()
        {
            // Storing the ID globally lets LoadProperties restore this choice the next time the
            // menu is created.
            AppGlobal.SelectedPropertyID = SelectedProperty.ID;
            messenger.Publish<FilterMessage>(new FilterMessage(this) { PropertyID = SelectedProperty.ID, Subject = Subject });
        }

        private void OnResetClick()
        {
            // Reset clears the global selection and also publishes a message with property 0 and
            // an empty subject, so listeners drop their filters at once without a separate Apply.
            SelectedProperty = allProperty;
            AppGlobal.SelectedPropertyID = 0;
            Subject = "";
            messenger.Publish<FilterMessage>(new FilterMessage(this) { PropertyID = SelectedProperty.ID, Subject = Subject });
        }


        private void LoadProperties()
        {
            areaRepository.GetPropertyList(Module.Emergency)
                .ContinueWith(x =>
                    {
                        var list = x.Result.ToList();
                        // The ID 0 entry is put first so "all properties" heads the picker above
                        // the fetched properties.
                        list.Insert(0, allProperty);

                        Properties = list;

                        var selectedProperty = allProperty;
                        // The stored ID is used only when it is positive and found in the fetched
                        // list; e.g. a stored ID of 7 that the list lacks falls back to the
                        // all-properties entry.
                        if (AppGlobal.SelectedPropertyID > 0)
                        {
                            selectedProperty = list.FirstOrDefault(y => y.ID == AppGlobal.SelectedPropertyID);
                            if (selectedProperty == null)
                            {
                                selectedProperty = allProperty;
                            }
                        }
                        SelectedProperty = selectedProperty;
                    }
                );
        }

        #endregion Private Methods
    }
}
