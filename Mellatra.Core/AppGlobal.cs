/*
 * Holds process-wide app state and the startup sequence. Initialize sets up logging, the SQLite
 * database, settings, file storage, the background sync service, resources and the saved user, in
 * that order, and the other members rely on it having finished. BaseUrl is cached in memory and
 * persisted in settings, and the endpoint URLs in Constants are built from it. Sign-out and user
 * switching wipe settings and the database but carry the push token across the wipe. Token refresh
 * sets IsTokenRefreshing, and StartSyncService clears it and runs the sync service again.
 */
using System;
using System.IO;
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Infrastructure.Impl;
using Mellatra.Core.Repositories;
using Mellatra.Core.ViewModels;
using Cirrious.CrossCore;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.RollingFileAlternate;

namespace Mellatra.Core
{
    public static partial class AppGlobal
    {
        /// <summary>
        /// Cache for the container-resolved ISystemServices, filled on first use of SystemServices.
        /// </summary>
        private static ISystemServices _services;
        internal const string SETTING_URL = "BaseUrl";

        /// <summary>
        /// Re-raised from the data sync service after SysServices has been notified.
        /// </summary>
        public static event EventHandler<DataSyncEventArgs> DataSync;

        public static bool IsInitialized { get; private set; }
        public static bool IsAndroidAppUpgraded { get; set; }
        public static UserInfo User { get; private set; }
        public static int SelectedPropertyID { get; set; }

        public static ISystemServiceProvider SysServices {
            get;
            private set;
        }

        public static IDataSyncService DataSyncService { get; set; }
        public static IFileStorageService FileStorageService { get; set; }
        public static IResourceProvider Resources { get; set; }
        public static ILogger Logger { get; set; }
        internal static IDatabaseProvider DatabaseProvider { get; set; }
        public static ISettingsProvider SettingsProvider { get; set; }
        public static INoteDraftProvider NoteDraft { get; set; }
        public static bool IsTokenRefreshing { get; private set; }

        public static void Initialize(ISystemServiceProvider systemServiceProvider)
        {
            // A repeat call returns at once, so the provider passed on that call is ignored.
            if (IsInitialized) return; 

            try
            {
                // Logging is configured first so that failures in the later steps reach the log
                // through the catch below.
                SetupSerilogger (
                    logLevel: LogEventLevel.Debug,
                    logDir: Constants.LogDirectory,
                    logFileName: Constants.LOG_FILE_NAME,
                    logMaxFileSize: Constants.MAX_LOG_FILE_SIZE,
                    maxRollingLogFiles: Constants.MAX_ROLLING_LOG_FILES
                );

                SysServices = systemServiceProvider;

                // The database is created before the settings provider, which is constructed over
                // it.
                DatabaseProvider = new SqliteDatabaseProviderImpl();
                DatabaseProvider.Create();

                SettingsProvider = new DbSettingsProviderImpl(DatabaseProvider);
                SettingsProvider.Initialize();

                FileStorageService = new FileStorageServiceImpl();

                DataSyncService = new DataSyncServiceImpl(SettingsProvider);
                // Each sync event goes first to the platform services, then to subscribers of
                // AppGlobal.DataSync.
                DataSyncService.DataSync += (s, e) =>
                {
                    Log.Verbose("Dispatching Data Sync Event");
                    SysServices.NotifyDataSync(e);
                    if (DataSync != null) DataSync(s, e);
                    Log.Verbose("Completed Data Sync Event");
                };
                DataSyncService.Run();

                Resources = new ResourceProviderImpl();
                NoteDraft = new NoteDraftProviderImpl();
                Data.Initialize(DatabaseProvider, SettingsProvider, FileStorageService);

                // Restores the user that SetUser stored under the same "User" key.
                User = SettingsProvider.GetObject<UserInfo>("User");

                // Set only after every step succeeds; on an exception the error is logged and
                // rethrown, IsInitialized stays false, and a later call runs the whole sequence
                // again.
                IsInitialized = true;

            } catch (Exception ex) {
                Log.Error(ex, "Error initializing");
                throw;
            }
        }

        /// <summary>
        /// Used for dialogs; resolved from the container, unlike SysServices, which Initialize
        /// receives directly.
        /// </summary>
        private static ISystemServices SystemServices
        {
            get
            {
                _services = _services ?? Mvx.Resolve<ISystemServices>();
                return _services;
            }
        }

        public static bool IsOnline()
        {
            // When EnableOfflineMode is true this returns false without asking the platform about
            // the network.
            return !AppDebug.EnableOfflineMode && SysServices.IsNetworkOnline();
        }

        private static string _baseUrl;

        /// <summary>Raised when the user points the app at another server.</summary>
        public static event EventHandler BaseUrlChanged;

        /// <summary>
        /// The first read caches DEFAULT_BASE_URL, or the stored "BaseUrl" setting if
        /// SettingsProvider exists. If it is read before Initialize sets SettingsProvider, the
        /// default stays cached and the stored value is not read later.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                if (_baseUrl == null)
                {
                    _baseUrl = Constants.DEFAULT_BASE_URL;

                    if (SettingsProvider != null)
                    {
                        _baseUrl = SettingsProvider.GetValue(SETTING_URL, Constants.DEFAULT_BASE_URL);
                    }
                }

                return _baseUrl;
            }
            set
            {
                // The change check compares against the cached field; setting null removes the
                // stored setting and clears the cache, so the next read returns the stored value
                // or DEFAULT_BASE_URL.
                bool changed = value != _baseUrl;
                _baseUrl = value;

                if (SettingsProvider != null)
                {
                    if (_baseUrl != null)
                        SettingsProvider.SetValue(SETTING_URL, _baseUrl);
                    else
                        SettingsProvider.Remove(SETTING_URL);

                    // Flushing here writes the new URL to storage immediately.
                    SettingsProvider.Flush();
                }
                if (changed)
                    BaseUrlChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes to the console and to rolling files in logDir. The file sink accepts Verbose, but
        /// MinimumLevel applies to the whole logger, so with the Debug level passed from
        /// Initialize, Verbose calls such as AppDebug's are dropped.
        /// </summary>
        public static void SetupSerilogger (
            LogEventLevel logLevel,
            string logDir, 
            string logFileName, 
            long logMaxFileSize, 
            int maxRollingLogFiles)
        {
            // ensure the log directory exists
            if (!Directory.Exists (logDir)) {
                Directory.CreateDirectory (logDir);
            }

            var logPath = Path.Combine (logDir, logFileName);

            // Create a logger for use in this application
            Logger = new Serilog.LoggerConfiguration ()
                .Enrich.FromLogContext ()
                .WriteTo.Console(
                    outputTemplate: "[{Level}] [{ClazzName}] {Message}{NewLine}{Exception}")
                .WriteTo.RollingFileAlternate (
                    logDir,
                    LogEventLevel.Verbose,
                    "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] [{ClazzName}] {Message}{NewLine}{Exception}",
                    null,
                    logMaxFileSize,
                    maxRollingLogFiles
                )
                .MinimumLevel.Is (logLevel)
                .CreateLogger ();

            // Replaces the static Serilog logger, so every Log call in the app goes through this
            // configuration.
            Log.Logger = Logger;
            Log.Debug ("Serilog configured");
        }

        public static void ChangeBaseUrlDialog()
        {
            var options = new System.Collections.Generic.List<ActionSheetOption>();

            options.Add(new ActionSheetOption("Change Environment (fieldhub-one.example)", async () =>
            {
                var prompt = await SystemServices.UserDialogService.PromptAsync("Enter the environment ONLY for www.<HERE>.fieldhub-one.example");
                if (prompt.Ok)
                    BaseUrl = "https://www." + prompt.Text + ".fieldhub-one.example";
            }));

            options.Add(new ActionSheetOption("Change Environment (fieldhub-two.example)", async () =>
            {
                var prompt = await SystemServices.UserDialogService.PromptAsync("Enter the environment ONLY for www.<HERE>.fieldhub-two.example");
                if (prompt.Ok)
                    BaseUrl = "https://www." + prompt.Text + ".fieldhub-two.example";
            }));

            options.Add(new ActionSheetOption("Change Entire URL", async () =>
            {
                var prompt = await SystemServices.UserDialogService.PromptAsync("Enter the entire base URL");
                if (prompt.Ok)
                    BaseUrl = prompt.Text;
            }));

            options.Add(new ActionSheetOption("Reset to Default", async () =>
            {
                bool confirm = await SystemServices.UserDialogService.ConfirmAsync("Are you sure you want to reset the base URL to " + Constants.DEFAULT_BASE_URL + "?");
                if (confirm)
                    BaseUrl = null;
            }));

            options.Add(new ActionSheetOption("Cancel", null));

            SystemServices.UserDialogService.ActionSheet(new ActionSheetConfig
            {
                Options = options,
                Title = "Current Environment: " + BaseUrl
            });
        }

        /// <summary>
        /// Resets geo dispatch, signs out the user repository and clears the note draft, then
        /// KillAuth wipes settings and the database. Stored files are deleted and each offline
        /// repository's sync flag is reset. Only the platform notification and the analytics event
        /// are inside the try, so a failure there is logged as a warning, while exceptions from the
        /// earlier steps propagate.
        /// </summary>
        public static void SignOut(SignOutReason reason)
        {
            SysServices.GeoDispatchService.ResetConfig();
            Data.Users.SignOut();
            NoteDraft.ClearNoteDraft();

            KillAuth();

            FileStorageService.DeleteAll();
            Data.OfflineRepositories.Each(x => x.ResetSyncFlag());

            try
            {
                SysServices.OnSignOut(reason);
                AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance(Constants.GOOGLE_ANALYTICS_TRACKING_ID, Constants.GOOGLE_ANALYTICS_DISPATCH_INTERVAL)
                    .TrackEvent("Logout", "Logout",IsOnline());
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error firing signout");
            }
        }

        public static System.Threading.Tasks.Task<string> RefreshToken()
        {
            Console.WriteLine("Refreshing access token");
            // With no signed-in User this throws NullReferenceException.
            return Data.Users.RefreshToken(AppGlobal.User.RefreshToken);
        }

        public static void KillAuth()
        {
            // The push token is read before SettingsProvider.Clear and written back afterwards, so
            // it survives the wipe; SavePushToken flushes it by default.
            var pushToken = GetPushToken();
            User = null;
            SettingsProvider.Clear();
            SelectedPropertyID = 0;
            Data.CleanDatabase();
            SavePushToken(pushToken);
        }

        public static void Shutdown()
        {
            SettingsProvider.Flush();
        }

        internal static void SetUser(UserInfo user)
        {
            // Updates both memory and the stored "User" setting that Initialize reads on the next
            // launch; no flush is done here.
            User = user;
            SettingsProvider.SetObject("User", user);
        }

        public static string GetPushToken()
        {
            // Returns an empty string when no token is stored.
            return SettingsProvider.GetValue("PushNotificationToken", string.Empty);
        }

        public static void SavePushToken(string pushToken, bool flush = true)
        {
            // A null token is stored as an empty string.
            SettingsProvider.SetValue("PushNotificationToken", pushToken ?? string.Empty);
            if (flush) {
                SettingsProvider.Flush ();
            }
        }

        /// <summary>
        /// Preparing for a new user wipes the database and file storage, reinitializes settings,
        /// stores the user and restores the push token without flushing. A cached non-default base
        /// URL is then written back through the setter, which flushes settings and raises no event
        /// because the value is unchanged; a default or never-read URL is not written back.
        /// </summary>
        internal static void InitializeUser(UserInfo user)
        {
            var pushToken = GetPushToken();            
            Data.CleanDatabase();
            FileStorageService.DeleteAll();

            SettingsProvider.Initialize();
            SetUser(user);
            SavePushToken(pushToken, false);

            if (_baseUrl != null && !_baseUrl.Equals(Constants.DEFAULT_BASE_URL))
                BaseUrl = _baseUrl;
        }

        internal static void InitializeRefreshToken(string accessToken, string refreshToken){
            // Changes the current User in place without SetObject, so the new tokens are not
            // written to settings here.
            User.AccessToken = accessToken;
            User.RefreshToken = refreshToken;
        }

        internal static void StopSyncService() {
            // Only sets the flag; StartSyncService clears it and calls DataSyncService.Run again.
            IsTokenRefreshing = true;
        }

        internal static void StartSyncService()
        {
            IsTokenRefreshing = false;
            DataSyncService.Run();
        }

    }
}
