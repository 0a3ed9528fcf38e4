/*
 * Sets up the MvvmCross container for the core layer when the app object is built. Repositories
 * and services that already exist as static instances are registered through factories, and the
 * rest are registered to be built on first resolve. Afterwards the framework calls LoadPlugins.
 * Order matters here: the four inspection repositories are resolved straight after their lazy
 * registration, which forces them to be built inside this constructor.
 */
using Acr.DeviceInfo;
using Acr.IO;
using Acr.Settings;
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Core.Services;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;

namespace Mellatra.Core
{
	using Mellatra.Core.Infrastructure.Impl;
	using Mellatra.Core.Services.Impl;
	using Mellatra.Core.Repositories.Impl;
	using Plugin.Messaging;

	public class App : MvxApplication
	{
		public App ()
		{
			// These lambdas read Data and AppGlobal only when the container calls them, so the
			// static members they return, such as AppGlobal.Resources set in AppGlobal.Initialize,
			// must be set before the first resolve.
			Mvx.RegisterSingleton<IAreaRepository>(() => Data.Areas);
			Mvx.RegisterSingleton<ITenantRepository>(() => Data.Tenants);
			Mvx.RegisterSingleton<IWoTrRepository>(() => Data.TrWorkOrders);
			Mvx.RegisterSingleton<IWoHistoryRepository>(() => Data.WoHistories);
			Mvx.RegisterSingleton<IResourceProvider>(() => AppGlobal.Resources);
			Mvx.RegisterSingleton<IFileAttachmentRepository>(() => Data.FileAttachments);
			Mvx.RegisterSingleton<ICoreRepository>(() => Data.Core);

			Mvx.RegisterSingleton<ISettings>(() => Settings.Local);
			Mvx.RegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
			Mvx.RegisterSingleton<IDeviceInfo>(() => DeviceInfo.Instance);
			Mvx.RegisterSingleton<IFileSystem>(() => FileSystem.Instance);
			Mvx.RegisterSingleton<IFileViewer>(() => FileViewer.Instance);
			Mvx.RegisterSingleton<ISettingsProvider>(() => AppGlobal.SettingsProvider);

			// Each lazy registration builds its implementation, injecting constructor dependencies
			// from the container, on the first Resolve and returns that same instance afterwards.
			Mvx.LazyConstructAndRegisterSingleton<ICommunicationRepository, CommunicationRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IServiceRepository, ServiceRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IWorkOrderServiceRepository, WorkOrderServiceRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<ILeaseRepository, LeaseRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IInspectionRepository, InspectionRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IInspectionTaskRepository, InspectionTaskRepositoryImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IInspectionTemplateRepository, InspectionTemplateRepositoryImpl>();
			
			Mvx.LazyConstructAndRegisterSingleton<IHttpService, HttpServiceImpl>();
			Mvx.LazyConstructAndRegisterSingleton<IDataFormattingAspectService, DataFormattingAspectServiceImpl>();

			Mvx.LazyConstructAndRegisterSingleton<ISystemServices, SystemServicesImpl>();

			Mvx.LazyConstructAndRegisterSingleton<IInspectionTaskAttachmentRepository, InspectionTaskAttachmentRepositoryImpl>();


			// Resolving here builds these repositories at once, so every interface their
			// constructors depend on must already be registered above this line.
			Data.TryOfflineRegister(Mvx.Resolve<IInspectionRepository>());
			Data.TryOfflineRegister(Mvx.Resolve<IInspectionTemplateRepository>());
			Data.TryOfflineRegister(Mvx.Resolve<IInspectionTaskAttachmentRepository>());
			Data.TryOfflineRegister(Mvx.Resolve<IInspectionTaskRepository>());
			// ConstructAndRegisterSingleton builds immediately, unlike the lazy registrations, so
			// the resolver and theme provider exist once the constructor returns.
			Mvx.ConstructAndRegisterSingleton<IWorkflowResolver, WorkflowResolverImpl>();
			Mvx.ConstructAndRegisterSingleton<IColorThemeProvider, ColorThemeProviderImpl>();
		}

        /// <summary>
        /// The base call keeps the framework's default plugin loading, then the SMS, email, phone
        /// call, color and picture chooser plugins are loaded so view models can resolve them.
        /// </summary>
        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);
            pluginManager.EnsurePluginLoaded<Cheesebaron.MvxPlugins.SMS.PluginLoader>();
            pluginManager.EnsurePluginLoaded<Cirrious.MvvmCross.Plugins.Email.PluginLoader>();
            pluginManager.EnsurePluginLoaded<Cirrious.MvvmCross.Plugins.PhoneCall.PluginLoader>();
            pluginManager.EnsurePluginLoaded<Cirrious.MvvmCross.Plugins.Color.PluginLoader>();
            pluginManager.EnsurePluginLoaded<Cirrious.MvvmCross.Plugins.PictureChooser.PluginLoader>();
        }
	}
}
