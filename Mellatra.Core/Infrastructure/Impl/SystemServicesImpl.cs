/*
 * Collects the injected services behind ISystemServices and forwards User, IsOnline and
 * SelectedPropertyId to the static AppGlobal state. Those three are read from AppGlobal on every
 * access, so they reflect changes made elsewhere. Setting SelectedPropertyId changes the value
 * every AppGlobal reader sees.
 */
using Acr.UserDialogs;
using Android.Hardware;
using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using Mono.Data.Sqlite;

namespace Mellatra.Core.Infrastructure.Impl
{
	public class SystemServicesImpl : ISystemServices
    {
        /// <summary>
        /// Each dependency is stored once, and the private setters stop code outside the class from
        /// replacing it after construction.
        /// </summary>
        public SystemServicesImpl(
            IColorThemeProvider colorThemeProvider,
            IDataFormattingAspectService dataFormattingProvider,
            IResourceProvider resourceProvider,
            IMvxMessenger messenger,
            IUserDialogs userDialogService)
        {
	        ColorThemeProvider = colorThemeProvider;
            Resources = resourceProvider;
            Messenger = messenger;
            UserDialogService = userDialogService;
	        DataFormattingProvider = dataFormattingProvider;
        }

        public IResourceProvider Resources { get; private set; }
        public IColorThemeProvider ColorThemeProvider { get; private set; }

        public IDataFormattingAspectService DataFormattingProvider { get; private set; }
		public IMvxMessenger Messenger { get; private set; }
		public IUserDialogs UserDialogService { get; private set; }
        public UserInfo User => AppGlobal.User;
        public bool IsOnline => AppGlobal.IsOnline();
        public int SelectedPropertyId
        {
            get { return AppGlobal.SelectedPropertyID; }
            set { AppGlobal.SelectedPropertyID = value; }
        }
    }
}
