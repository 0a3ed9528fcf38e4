/*
 * Base for the app's MvvmCross view models. Each constructor takes system services, the messenger
 * and the dialog service either from its parameters or from the Mvx container, and gives the
 * instance a new Guid. Every ShowViewModel overload stamps the outgoing request's AdditionalInfo
 * with "TypeName:Guid". The opened view model parses that text back lazily through
 * RequestedByViewModelType and RequestedByViewModelId. Localized text comes through the string
 * indexer, which logs missing keys. The IsLoading setter drives one lazily created progress
 * dialog, which IsDestroyed disposes, and the async alert and confirm helpers share the
 * dialogShown flag so that a second one is skipped while one is open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Platform.Converters;
using Cirrious.MvvmCross.ViewModels;
using Serilog;

namespace Mellatra.Core.ViewModels
{
	public class BaseViewModel : MvxViewModel, IVisibilityViewModel
	{
	    /// <summary>
	    /// Set only around the awaited AlertAsync and ConfirmAsync calls; while it is true those
	    /// helpers return at once. The synchronous DisplayErrorDialog does not read it.
	    /// </summary>
	    protected bool dialogShown;

        protected IMvxMessenger messenger;
        protected IUserDialogs userInteraction;
        protected IProgressDialog progressDialog;
        protected ISystemServices systemServices;

        // Other names the view models use for the same services and messenger
        protected ISystemServices oq { get { return systemServices; } set { systemServices = value; } }
        protected ISystemServices systemUtil { get { return systemServices; } set { systemServices = value; } }
        protected ISystemServices _systemServices { get { return systemServices; } set { systemServices = value; } }
        protected ISystemServices AppServices { get { return systemServices; } set { systemServices = value; } }
        protected ISystemServices SystemServices { get { return systemServices; } set { systemServices = value; } }
        protected IMvxMessenger oo { get { return messenger; } set { messenger = value; } }
        protected IMvxMessenger Messenger { get { return messenger; } set { messenger = value; } }

        protected ILogger _log;
        /// <summary>
        /// Built on first access and then cached. The ClazzName property holds GetType().Name, so a
        /// subclass logs under its own runtime name rather than BaseViewModel.
        /// </summary>
        protected ILogger Log { get 
            { 
                if (_log == null)
                    _log = Serilog.Log.ForContext("ClazzName", GetType().Name);

                return _log;
            } 
        }

        /// <summary>
        /// Every constructor replaces Empty with a new Guid, and InitRequestWithViewModelId sends
        /// it as the second part of AdditionalInfo.
        /// </summary>
        private Guid _viewModelId = Guid.Empty;
	    public Guid ViewModelId {
            get { return _viewModelId; }
        }

        private Type _requestedByViewModelType = null;
        private Guid _requestedByViewModelId = Guid.Empty;

        /// <summary>
        /// Reads RequestedBy.AdditionalInfo, which the calling view model wrote in
        /// InitRequestWithViewModelId; part 0 is that caller's full type name. The result is cached
        /// only once it is non-null, so if Type.GetType cannot resolve the name, the lookup runs
        /// again on every get.
        /// </summary>
        public Type RequestedByViewModelType
        {
            get
            {
                if (_requestedByViewModelType == null && RequestedBy != null && RequestedBy.AdditionalInfo != null)
                {
                    var strType = GetStringAtIndexFromInfo(RequestedBy.AdditionalInfo, AdditionalInfoTypeIndex);
                    _requestedByViewModelType = Type.GetType(strType);
                }

                return _requestedByViewModelType;
            }
        }

        /// <summary>
        /// Reads part 1 of "TypeName:Guid". For example, "Mellatra.Core.ViewModels.MainFrameView:"
        /// followed by a Guid splits into the type at index 0 and the Guid at index 1. A failed
        /// TryParse leaves Guid.Empty, so parsing is retried on the next get.
        /// </summary>
        public Guid RequestedByViewModelId
        {
            get
            {
                if (_requestedByViewModelId == Guid.Empty && RequestedBy != null && RequestedBy.AdditionalInfo != null)
                {
                    var strType = GetStringAtIndexFromInfo(RequestedBy.AdditionalInfo, AdditionalInfoGuidIndex);
                    Guid.TryParse(strType, out _requestedByViewModelId);
                }

                return _requestedByViewModelId;
            }
        }

        private const int AdditionalInfoTypeIndex = 0;
        private const int AdditionalInfoGuidIndex = 1;
        private const char AdditionalInfoDelimiter = ':';

        /// <summary>
        /// Split always returns at least one part, so index 0 never yields null. Index 1 of text
        /// with no colon, such as "SomeType", returns null, which Guid.TryParse rejects.
        /// </summary>
        private string GetStringAtIndexFromInfo(string additionalInfo, int index)
        {
            var parts = additionalInfo.Split(AdditionalInfoDelimiter);
            if (index < parts.Length)
                return parts[index];

            return null;
        }

        /// <summary>
        /// ISystemServices, IMvxMessenger and IUserDialogs must all be registered in the Mvx
        /// container before any subclass using this constructor is created.
        /// </summary>
        public BaseViewModel()
        {
            systemServices = Mvx.Resolve<ISystemServices>();

            //Initialize the messenger - allows pub/sub between view models
            messenger = Mvx.Resolve<IMvxMessenger>();

            //Initialize the UI dialog service
            userInteraction = Mvx.Resolve<IUserDialogs>();

            _viewModelId = Guid.NewGuid();
        }

        /// <summary>
        /// The messenger and dialogs come from the caller, but system services are still resolved
        /// from the container, so that registration is needed here too.
        /// </summary>
        public BaseViewModel(IMvxMessenger messenger, IUserDialogs userInteraction)
        {
            //Initialize the messenger - allows pub/sub between view models
            this.messenger = messenger;

            //Initialize the UI dialog service
            this.userInteraction = userInteraction;

            systemServices = Mvx.Resolve<ISystemServices>();
            _viewModelId = Guid.NewGuid();
        }

        /// <summary>
        /// Mirror of the constructor above: system services are injected, while the messenger and
        /// dialog service are resolved from the container.
        /// </summary>
        public BaseViewModel(ISystemServices systemServices)
        {
            this.systemServices = systemServices;

            //Initialize the messenger - allows pub/sub between view models
            messenger = Mvx.Resolve<IMvxMessenger>();

            //Initialize the UI dialog service
            userInteraction = Mvx.Resolve<IUserDialogs>();

            _viewModelId = Guid.NewGuid();
        }

        /// <summary>
        /// Read only when IsLoading first creates the progress dialog, so an override that changes
        /// later does not alter an existing dialog's text.
        /// </summary>
        public virtual string LoadingMessage
        {
            get { return this["Loading"]; }
        }

        /// <summary>
        /// The object's properties are flattened into a string dictionary of navigation parameters.
        /// All three overloads pass requestedBy through InitRequestWithViewModelId, so any
        /// AdditionalInfo the caller set is overwritten.
        /// </summary>
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return base.ShowViewModel(typeof(TViewModel), parameterValuesObject.ToSimplePropertyDictionary(), presentationBundle, InitRequestWithViewModelId(requestedBy));
        }

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            var parameterBundle = new MvxBundle(parameterValues.ToSimplePropertyDictionary());
            return base.ShowViewModel(typeof(TViewModel), parameterBundle, presentationBundle, InitRequestWithViewModelId(requestedBy));
        }

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return base.ShowViewModel(typeof(TViewModel), parameterBundle, presentationBundle, InitRequestWithViewModelId(requestedBy));
        }

        /// <summary>
        /// Creates a request when none is given and writes "FullTypeName:Guid" using the runtime
        /// subclass type. This is the format the RequestedBy getters split on the colon.
        /// </summary>
        private MvxRequestedBy InitRequestWithViewModelId(MvxRequestedBy requestedBy)
        {
            if (requestedBy == null)
            {
                requestedBy = new MvxRequestedBy();
            }

            requestedBy.AdditionalInfo = GetType().ToString() + AdditionalInfoDelimiter + ViewModelId.ToString();
            return requestedBy;
        }

        /// <summary>
        /// This is the key to get the resource string used throughout the app.
        /// This method is intended for easier coding efficiency for a long string key
        /// </summary>
	    public string this[string key]
        {
            get
            {
                // Keys go to the shared resource provider. Only a null result counts as missing,
                // so an empty resource string is returned without logging.
                string result = systemServices.Resources.GetString(key);
                
                if (result == null)
                {
                    //Use an empty string to avoid an crash, 
                    result = string.Empty;

                    // Log error.
                    string errorMessage = "** Strings resource resolve error **: Can't find string with key '" + key + "' referenced from view model " + GetType().Name;

                    // Adding the Stack trace will provide hints where the message in question comes from
                    errorMessage = errorMessage + "\n" + new StackTrace(true).ToString();

                    Log.Error(errorMessage);
                }
                return result;
            }
        }

		/// <summary>
		/// Passes through to the system services' theme provider; NavigationMenuViewModel indexes
		/// it with theme keys.
		/// </summary>
		public IColorThemeProvider ColorTheme
		{
			get { return systemServices.ColorThemeProvider; }
		}

		/// <summary>
		/// Empty visibility hooks from IVisibilityViewModel, for subclasses to override.
		/// </summary>
		public virtual void IsResumed()
		{
		}

        public virtual void IsPaused()
        {
            
        }

        /// <summary>
        /// Disposes and clears the progress dialog, so a later IsLoading set builds a new dialog
        /// instead of reusing a disposed one.
        /// </summary>
        public virtual void IsDestroyed()
        {
            if (progressDialog != null)
            {
                progressDialog.Dispose();
                progressDialog = null;
            }
        }

		public virtual string Title { get; set; }

        private bool isLoading = false;
        /// <summary>
        /// The first set, whether true or false, creates the dialog from
        /// systemServices.UserDialogService (not userInteraction) with LoadingMessage. After that,
        /// each set only shows or hides the dialog. Property changed is raised on every set, even
        /// when the value is unchanged.
        /// </summary>
        public virtual bool IsLoading
		{
			get { return isLoading; }
			set
			{
				isLoading = value;

				if (progressDialog == null)
					progressDialog = systemServices.UserDialogService.Loading(LoadingMessage);

				if (value)
					progressDialog.Show();
				else
					progressDialog.Hide();

				// for MVVM purposes.
				RaisePropertyChanged(() => IsLoading);
			}
		}

        /// <summary>
        /// Display message to user
        /// </summary>
        /// <param name="message"> Message to display </param>
        protected virtual void DisplayErrorDialog(string message = "", string title = "")
        {
            // A null or empty message does nothing. Otherwise the progress dialog is hidden first,
            // so it does not sit over the alert, which is shown without waiting and without
            // checking dialogShown.
            if (!string.IsNullOrEmpty(message))
            {
                if (progressDialog != null)
                    progressDialog.Hide();

                systemServices.UserDialogService.Alert(message, title);
            }
        }

        protected virtual async Task DisplayErrorDialogAsync(string message = "", string title = "")
        {
            // Skips when a helper dialog is already open or the message is empty. The flag stays
            // set until the user closes the alert.
            if (dialogShown || string.IsNullOrEmpty(message))
                return;

            if (progressDialog != null)
                progressDialog.Hide();

            dialogShown = true;
            await userInteraction.AlertAsync(message, title);
            dialogShown = false;
        }

        /// <summary>
        /// Returns false while another helper dialog is open, the same value as Cancel, so callers
        /// cannot tell the two apart. Null button texts fall back to the localized "OK" and
        /// "CANCEL" keys.
        /// </summary>
        protected async virtual Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            if (dialogShown)
                return false;

            dialogShown = true;
            var res = await userInteraction.ConfirmAsync(message, title, okText ?? this["OK"], cancelText ?? this["CANCEL"]);
            dialogShown = false;
            return res;
        }

        /// <summary>
        /// Holds a single Id. An instance can be passed to the object overload of ShowViewModel,
        /// which turns its properties into navigation parameters.
        /// </summary>
        public class Navigation
        {
            public int Id { get; set; }
        }
	}
}
