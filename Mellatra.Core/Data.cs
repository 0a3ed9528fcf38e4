/*
 * Holds the app-wide repository singletons, which stay null until Initialize builds them. Each
 * repository that implements IOfflineRepository is also added to OfflineRepositories by
 * TryOfflineRegister, so TriggerSync can later find it by interface type and push its pending
 * changes. Initialize builds repositories in dependency order, because later constructors take
 * earlier properties as arguments. The remaining members forward to AppGlobal: InitialDataSync to
 * its sync service, and the database helpers to its database provider.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Repositories;
using Mellatra.Core.Repositories.Impl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Mellatra.Core
{
    public static class Data 
    {
        /// <summary>
        /// Filled only by TryOfflineRegister, in Initialize order. Initialize appends without
        /// clearing, so a second call would leave the first set of instances ahead of the new ones
        /// for TriggerSync.
        /// </summary>
        internal static readonly IList<IOfflineRepository> OfflineRepositories = new List<IOfflineRepository>();
        /// <summary>
        /// Setters are private, so only Initialize assigns these properties; reading one before
        /// Initialize runs gives null.
        /// </summary>
        public static IPmScheduledItemRepository PmScheduledItems { get; private set; }
        public static IGaugeReadingRepository GaugeReadings { get; private set; }
        public static IPmTaskRepository PmTasks { get; private set; }
        public static IUserRepository Users { get; private set; }
        public static IAreaRepository Areas { get; private set; }
        public static ICommonRepository Common { get; private set; }
        public static IContactRepository Contacts { get; private set; }
        public static IEmployeeRespository Employees { get; private set; }
        public static IEquipmentAttachmentRespository EquipmentAttachments { get; private set; }
        public static ITenantRepository Tenants { get; private set; }
        public static IVendorRepository Vendors { get; private set; }
        public static IMessageRepository Messages { get; private set; }
        public static IWoTrRepository TrWorkOrders { get; private set; }
        public static IWoPmRepository PmWorkOrders { get; private set; }
        public static IWoHistoryRepository WoHistories { get; private set; }
        public static IRequestTypeRepository RequestTypes { get; private set; }
        public static IFileAttachmentRepository FileAttachments { get; private set; }
        public static ICoreRepository Core { get; private set; }
        public static IWorkOrderServiceRepository WoServies { get; private set; }
        public static IEquipmentRepository Equipments { get; private set; }
        public static ISSOEmailVerificationRepository SSOEmailVerification { get; private set; }

        /// <summary>
        /// Progress reports reach onProcess as DataSyncEventArgs; the default token means the sync
        /// cannot be cancelled.
        /// </summary>
        public static Task InitialDataSync( Action<DataSyncEventArgs> onProcess, CancellationToken token = default)
        {
            return AppGlobal.DataSyncService.InitialDataSync(onProcess, token);
        }

        internal static void Initialize(IDatabaseProvider databaseProvider, ISettingsProvider settingsProvider, IFileStorageService fileStorageService)
        {
            // Core is built first because FileAttachments, WoHistories, Messages and Common take
            // it as a constructor argument. It is assigned directly, so it never joins
            // OfflineRepositories.
            Core = new CoreRepositoryImpl(databaseProvider, settingsProvider);

            Users               = TryOfflineRegister(new UserRepositoryImpl(databaseProvider, settingsProvider));
            Areas               = TryOfflineRegister(new AreaRepositoryImpl(databaseProvider, settingsProvider));
            Tenants             = TryOfflineRegister(new TenantRepositoryImpl());
            Contacts            = TryOfflineRegister(new ContactRepositoryImpl());
            Vendors             = TryOfflineRegister(new VendorRepositoryImpl());
            Employees           = TryOfflineRegister(new EmployeeRepositoryImpl(databaseProvider, settingsProvider));
            RequestTypes        = TryOfflineRegister(new RequestTypeRepositoryImpl());
            WoServies           = TryOfflineRegister(new WorkOrderServiceRepositoryImpl());
            Equipments          = TryOfflineRegister(new EquipmentRepositoryImpl());
            FileAttachments     = TryOfflineRegister(new FileAttachmentRepositoryImpl( databaseProvider, settingsProvider, Core, fileStorageService ));
            WoHistories         = TryOfflineRegister(new WoHistoryRepositoryImpl(databaseProvider, settingsProvider, Core));
            // This must come after Areas, FileAttachments, RequestTypes, Tenants, Users,
            // WoHistories and WoServies are assigned, since their current property values are
            // passed in; moving it earlier would pass nulls.
            TrWorkOrders        = TryOfflineRegister(new WoTrRepositoryImpl(databaseProvider, settingsProvider, Areas, FileAttachments, RequestTypes, Tenants, Users, WoHistories, WoServies));
            Messages            = TryOfflineRegister( new MessageRepositoryImpl( databaseProvider, settingsProvider, Core ));
            PmTasks             = TryOfflineRegister(new PmTaskRepositoryImpl(databaseProvider, settingsProvider));
            GaugeReadings       = TryOfflineRegister(new GaugeReadingRepositoryImpl(databaseProvider, settingsProvider));
            PmScheduledItems    = TryOfflineRegister(new PmScheduledItemRepositoryImpl(databaseProvider, settingsProvider));
            EquipmentAttachments= TryOfflineRegister(new EquipmentAttachmentRepositoryImpl(databaseProvider, settingsProvider, fileStorageService));
            // PmWorkOrders likewise depends on eight properties assigned above, including PmTasks,
            // PmScheduledItems and GaugeReadings.
            PmWorkOrders        = TryOfflineRegister(new WoPmRepositoryImpl(databaseProvider, settingsProvider, PmTasks, PmScheduledItems, GaugeReadings, Areas, Users, FileAttachments, EquipmentAttachments, WoHistories));

            // Common comes last among the registered repositories because it needs both
            // TrWorkOrders and PmWorkOrders.
            Common = TryOfflineRegister(new CommonRepositoryImpl(databaseProvider, Core, TrWorkOrders, PmWorkOrders));

            // Assigned without TryOfflineRegister, so TriggerSync can never find this repository.
            SSOEmailVerification = new SSOEmailVerificationRepositoryImpl();
        }

        /// <summary>
        /// Returns its argument unchanged so registration can wrap an assignment inline, and T
        /// keeps the static type for the property. Registration depends on the runtime type, and a
        /// null argument is returned without being added.
        /// </summary>
        public static T TryOfflineRegister<T>(T obj) where T : class
        {
            if (obj is IOfflineRepository offlineRepo)
                OfflineRepositories.Add(offlineRepo);
            return obj;
        }

        /// <summary>
        /// Drops and then recreates through the provider, leaving an empty database. DeleteDatabase
        /// only drops.
        /// </summary>
        public static void CleanDatabase()
        {
            AppGlobal.DatabaseProvider.Drop();
            AppGlobal.DatabaseProvider.Create();
        }

        internal static void DeleteDatabase()
        {
            AppGlobal.DatabaseProvider.Drop();
        }

        internal static void TriggerSync(Type repositoryType, Action<DataSyncEventArgs> callback = null)
        {
            // The match is by exact equality with one of the runtime type's interfaces, so passing
            // typeof(IMessageRepository) finds the registered MessageRepositoryImpl, while a
            // concrete class type never matches. With no match nothing is pushed and the callback
            // is never called.
            var repo = OfflineRepositories.FirstOrDefault(x => x.GetType().GetInterfaces().Any(y => y==repositoryType));
            repo?.ProcessPush(callback);
        }
    }
}
