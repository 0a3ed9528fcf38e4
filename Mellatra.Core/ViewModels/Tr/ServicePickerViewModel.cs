/*
 * Lets the user pick a service for a work order and hands the choice back through a
 * ServicePickerMessage. Init reads the order from JSON navigation text, and Start then loads a
 * ServicePickerView. That view holds two lists: services for the order's request type, and all
 * other services. Two commands switch which list is shown, and a search command filters the shown
 * list by description. Choosing a service publishes it and closes the screen. The picker view and
 * the order are saved to the bundle as JSON and restored from it.
 */
using Acr.UserDialogs;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Mellatra.Employees.Api.Models;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Mellatra.Core.ViewModels.Tr
{
    public class ServicePickerViewModel : BaseViewModel
    {
        readonly IServiceRepository serviceRepository;
        private ServicePickerView servicePickerView;
        /// <summary>
        /// Set by Init or a bundle restore. LoadServicePicker reads its property, request type,
        /// tenant and ID, so it must be set before Start runs.
        /// </summary>
        public WorkOrderTr wo;
        /// <summary>
        /// Tracks which list Services came from. RequestTypeListShown, the switch commands and the
        /// search all read it.
        /// </summary>
        private ServicePickerType pickerType;
        private string requestTypeText;
        private IEnumerable<Employees.Api.Models.Service> services;
        private bool noData = false;
        private string searchText = string.Empty;

        public ServicePickerViewModel(IUserDialogs userInteraction, IMvxMessenger messenger, IServiceRepository serviceRepo)
        {
            this.oo = messenger;
            this.userInteraction = userInteraction;
            this.serviceRepository = serviceRepo;
        }

        public void Init(string nav)
        {
            // Only non-empty navigation text replaces the order.
            if(!string.IsNullOrEmpty(nav)) wo = JsonConvert.DeserializeObject<WorkOrderTr>(nav);

            Title = this["SERVICE"].ToUpper();
        }

        public override void Start()
        {
            base.Start();
            LoadServicePicker(wo);
        }

        /// <summary>
        /// Because this is async void, Start does not wait for it. IsLoading stays true until the
        /// fetch finishes. A failure is traced and swallowed, which leaves the previous lists and
        /// list type in place.
        /// </summary>
        public async void LoadServicePicker(WorkOrderTr wo)
        {
            IsLoading = true;
            try
            {
                // The query uses the current SearchText and sorts services by description
                // ascending.
                servicePickerView = await serviceRepository.GetServices(new ServiceQuery()
                {
                    PropertyID = wo.PropertyID,
                    RequestTypeID = wo.RequestTypeID,
                    SearchText = SearchText,
                    TenantID = wo.TenantID,
                    WorkOrderID = wo.ID,
                    OrderBy = new string[] { "Description ASC" }
                });
                RequestTypeText = wo.RequestTypeDescription;
                this.Services = servicePickerView.RequestTypeServices;
                pickerType = ServicePickerType.RequestType;
                // RequestTypeListShown is computed from pickerType, so it has to be raised by hand
                // after pickerType changes.
                this.RaisePropertyChanged(() => RequestTypeListShown);
            }
            catch (Exception ex)
            {
                Mvx.Trace("Loading services failed: {0}", ex.Message);
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // These keys match the JSON strings that SaveStateToBundle writes.
            servicePickerView = JsonConvert.DeserializeObject<ServicePickerView>(state.Data["serviceview"]);
            wo = JsonConvert.DeserializeObject<WorkOrderTr>(state.Data["workorder"]);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            bundle.Data["serviceview"] = JsonConvert.SerializeObject(servicePickerView);
            bundle.Data["workorder"] = JsonConvert.SerializeObject(wo);
        }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                this.RaisePropertyChanged(() => SearchText);
            }
        }

        public string RequestTypeText
        {
            get
            {
                return requestTypeText;
            }
            set
            {
                requestTypeText = value;
                this.RaisePropertyChanged(() => RequestTypeText);
            }
        }

        public bool RequestTypeListShown
        {
            get
            {
                return pickerType == ServicePickerType.RequestType;
            }
        }

        public IEnumerable<Employees.Api.Models.Service> Services
        {
            get
            {
                return services;
            }
            set
            {
                services = value;
                this.RaisePropertyChanged(() => Services);
                // NoData is recomputed on every assignment from whether the new sequence has any
                // item. An empty search result therefore sets NoData to true.
                if (services.Any()) NoData = false; else NoData = true;
            }
        }

        public bool NoData
        {
            get
            {
                return noData;
            }
            set
            {
                noData = value;
                this.RaisePropertyChanged(() => NoData);
            }
        }

        public ICommand RequestTypeServiceClick
        {
            get
            {
                // Each read of the property builds a new command. The switch only runs when the
                // other list is shown, and it clears SearchText so the earlier filter does not
                // carry over.
                return new MvxCommand(
                    () =>
                    {
                        if (pickerType != ServicePickerType.RequestType)
                        {
                            this.Services = servicePickerView.RequestTypeServices;
                            pickerType = ServicePickerType.RequestType;
                            SearchText = string.Empty;
                            this.RaisePropertyChanged(() => RequestTypeListShown);
                        }
                    });
            }
        }

        public ICommand AllServicesClick
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        if (pickerType != ServicePickerType.All)
                        {
                            this.Services = servicePickerView.AllOtherServices;
                            pickerType = ServicePickerType.All;
                            SearchText = string.Empty;
                            this.RaisePropertyChanged(() => RequestTypeListShown);
                        }

                    });
            }
        }

        public ICommand OnSearchClick
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        // Matching is a case-insensitive substring test, so "light" matches
                        // "Replace Light Bulb". An empty SearchText matches every item. The result
                        // is a lazy Where over the current list, evaluated each time it is
                        // enumerated.
                        var source = pickerType == ServicePickerType.RequestType ? servicePickerView.RequestTypeServices : servicePickerView.AllOtherServices;
                        this.Services = source.Where(x => x.Description.ToLower().Contains(SearchText.ToLower()));
                    });
            }
        }

        public ICommand SelectService
        {
            get
            {
                return new MvxCommand<Employees.Api.Models.Service>(
                (Employees.Api.Models.Service item) =>
                {
                    // Subscribers receive the chosen service before the screen closes.
                    oo.Publish<ServicePickerMessage>(
                        new ServicePickerMessage(this)
                        {
                            SelectedService = item
                        });

                    Close(this);
                });
            }
        }
    }
}
