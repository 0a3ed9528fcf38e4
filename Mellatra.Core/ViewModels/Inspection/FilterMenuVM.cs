/*
 * A filter-and-sort menu for the inspection list screens; the screen that hosts it is passed in as
 * a view model. The constructor fills the sort choices from AvailableSortOptions, dropping those
 * that do not apply to the host screen. It then starts an asynchronous load of the property list,
 * with an "all properties" entry placed first. Search and Reset publish an InspectionFilterMessage
 * holding the chosen property ID and a one-element sort array. They also store that ID in
 * systemServices, so a menu built later preselects the same property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message.Inspection;
using Mellatra.Core.Repositories;

namespace Mellatra.Core.ViewModels.Inspection
{
    public class FilterMenuVM : BaseViewModel
    {
        private readonly IAreaRepository areaRepository;
        private readonly ISystemServices systemServices;
        private MvxSubscriptionToken searchToken;
        /// <summary>
        /// Built once in the constructor with ID 0, so the same instance can be inserted into
        /// Properties and used as the fallback selection, and choosing it stores 0 as the selected
        /// property ID.
        /// </summary>
        private readonly GenericListView allProperty;
        /// <summary>
        /// Only read through type tests in AddAsSortOption, which decide which sort options this
        /// host screen shows.
        /// </summary>
        private IMvxViewModel currentViewModel;
        private bool isAscending;
        private GenericListView selectedSortOption;
        private IList<GenericListView> sortOptions;
        private GenericListView selectedProperty;
        private IEnumerable<GenericListView> properties;

        public bool IsAscending
        {
            get { return isAscending; }
            set
            {
                isAscending = value;
                RaisePropertyChanged(() => IsAscending);
            }
        }

        public GenericListView SelectedSortOption
        {
            get { return selectedSortOption; }
            set
            {
                selectedSortOption = value;
                RaisePropertyChanged(() => SelectedSortOption);
            }
        }

        public IList<GenericListView> SortOptions
        {
            get { return sortOptions; }
            set
            {
                sortOptions = value;
                RaisePropertyChanged(() => SortOptions);
            }
        }

        public GenericListView SelectedProperty
        {
            get { return selectedProperty; }
            set
            {
                selectedProperty = value;
                RaisePropertyChanged(() => SelectedProperty);
            }
        }

        public IEnumerable<GenericListView> Properties
        {
            get { return properties; }
            set
            {
                properties = value;
                RaisePropertyChanged(() => Properties);
            }
        }

        public ICommand Search
        {
            get { return new MvxCommand(SendFilterMessage); }
        }

        public ICommand Reset
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Returns to the first entry, which LoadProperties makes the "all properties"
                    // item, and to the first sort option in ascending order, then publishes
                    // straight away so the list refreshes.
                    SelectedProperty = Properties.FirstOrDefault();
                    SelectedSortOption = SortOptions.FirstOrDefault();
                    IsAscending = true;
                    SendFilterMessage();
                });
            }
        }

        public FilterMenuVM(ISystemServices systemServices, IAreaRepository areaRepository, IMvxViewModel currentViewModel)
        {
            this.areaRepository = areaRepository;
            this.systemServices = systemServices;
            this.currentViewModel = currentViewModel;

            // allProperty must exist before LoadProperties runs, because that method inserts it
            // and falls back to it.
            allProperty = new GenericListView { ID = 0, Name = systemServices.Resources.GetString("AllProperties") };
            LoadSortOptions();
            LoadProperties();
        }

        /// <summary>
        /// Produces "column direction" in a one-element array; for example CompletedOn with
        /// IsAscending false gives { "DateCompleted DESC" }.
        /// </summary>
        public string[] AssembleSortString()
        {
            string order = TranslateSortOptions();
            order += IsAscending ? " ASC" : " DESC";
            return new string[] { order };
        }

        string TranslateSortOptions()
        {
            // The sort option ID holds the enum's integer value (set in LoadSortOptions), so
            // casting it back picks the column name sent to the query.
            switch ((AvailableSortOptions)SelectedSortOption.ID)
            {
                case AvailableSortOptions.Building:
                    return "BuildingName";
                case AvailableSortOptions.CompletedOn:
                    return "DateCompleted";
                case AvailableSortOptions.ExpectedCompletionDate:
                    return "ExpectedCompletionDate";
                default:
                    return string.Empty;
            }
        }

        private void LoadSortOptions()
        {
            // Options keep the enum's declared value order, so the first one that passes
            // AddAsSortOption becomes the default selection.
            var options = Enum.GetValues(typeof(AvailableSortOptions)).Cast<AvailableSortOptions>();
            var list = new List<GenericListView>();

            options.Each(v =>
            {
                if (AddAsSortOption(v))
                {
                    list.Add(new GenericListView { ID = (int)v, Name = systemServices.Resources.GetString(v) });
                }
            });

            SortOptions = list;
            // First() throws if every enum value is filtered out, so at least one option must
            // remain for every host.
            SelectedSortOption = SortOptions.First();
            IsAscending = true;
        }

        /// <summary>
        /// Being async void, the constructor does not wait for it, so Properties and
        /// SelectedProperty stay null until the repository call returns; Search and Reset need them
        /// set by then.
        /// </summary>
        async void LoadProperties()
        {
            var results = (await areaRepository.GetPropertyList(Module.PI)).ToList();
            results.Insert(0, allProperty);
            Properties = results;

            var selected = allProperty;
            // A stored ID of 0 or below means no specific property, so "all properties" stays
            // selected; an ID no longer in the list also falls back to it.
            if (systemServices.SelectedPropertyId > 0)
            {
                selected = results.FirstOrDefault(y => y.ID == systemServices.SelectedPropertyId);
                selected = selected ?? allProperty;
            }
            SelectedProperty = selected;
        }

        void SendFilterMessage()
        {
            // Saving the ID here lets LoadProperties in a later FilterMenuVM restore this choice.
            systemServices.SelectedPropertyId = SelectedProperty.ID;
            systemServices.Messenger.Publish(new InspectionFilterMessage(this)
            {
                PropertyID = SelectedProperty.ID,
                SortOptions = AssembleSortString()
            });
        }

        private bool AddAsSortOption(AvailableSortOptions option)
        {
            // Each flag is false only for the pairing it names: CompletedOn on a
            // MyWorksIssuedListViewModel host, or ExpectedCompletionDate on a
            // RequiresCorrectionPendingTaskListVM host. Every other option is kept for every host.
            bool showCompletedOnSortInMyWorksIssuedListView = option != AvailableSortOptions.CompletedOn || !(currentViewModel is MyWorksIssuedListViewModel);
            bool showExpectedCompletionSortInRequiresCorrectionsView = option != AvailableSortOptions.ExpectedCompletionDate || !(currentViewModel is Overview.RequiresCorrectionPendingTaskListVM);

            return showCompletedOnSortInMyWorksIssuedListView && showExpectedCompletionSortInRequiresCorrectionsView;
        }
    }
}
