/*
 * Central configuration values: server path segments joined to AppGlobal.BaseUrl to form endpoint
 * URLs, storage directories, size limits, sync intervals and location-tracking settings. The URL
 * properties are computed on each read, so they follow BaseUrl changes. The static constructor
 * sets the directory paths once, under the app's personal folder, with the cache and unsynced-file
 * paths also depending on the Android API level.
 */
using System;
using System.IO;
using Android.OS;
using Serilog.Events;

namespace Mellatra.Core
{
    public static class Constants
    {
        internal static string REMOTE_URL = "/employeeapi/v1";
        internal static string SERVICE_BUS_URL = "/employeeapi/v2";
        internal static string Authentication_API_URL = "/authenticationapi";
        public static string FORGOT_PASSWORD_URL => AppGlobal.BaseUrl + "/AA/Password/Forgot";
        internal static string REMOTE_BASE_URL => AppGlobal.BaseUrl + REMOTE_URL;
        public static string SERVICE_BUS_BASE_URL => AppGlobal.BaseUrl + SERVICE_BUS_URL;
        public static string Authentication_BASE_URL => AppGlobal.BaseUrl + Authentication_API_URL;	
        public const string DEFAULT_BIND_PROPERTY = "Name";
        public const string EMAIL_CONFIRMATION_KEY = "com.angusanywhere.esi.email.verification.timer";
        public const string SHARED_PREF_KEY = "AA_ANYWHERE";
        public const string SSO_FEATURE_FLAG_KEY = "com.angusanywhere.esi.sso.feature.flag";

        /// <summary>
        /// Used by the BaseUrl getter when nothing is stored, and as the target of the reset
        /// option.
        /// </summary>
        internal static string DEFAULT_BASE_URL = "https://www.ng1.fieldhub-three.example";
        internal static int DATASYNC_WAKEUP_MS = 30000;
        /// <summary>
        /// These four paths are set by the static constructor, which runs before any member of
        /// Constants is first used.
        /// </summary>
        internal static string DatabaseDirectory;
        public static string CacheDirectory;
        internal static string UnSyncDirectory;
        internal static string LogDirectory;

        /// <summary>
        /// These hold the same keys as the literals AppGlobal uses for the stored user and the push
        /// token.
        /// </summary>
        internal const string SETTING_USER = "User";
        internal const string PUSH_NOTIFICATION_TOKEN = "PushNotificationToken";
        internal const long MAX_ATTACHMENT_SIZE = 10485760; //10MB
        internal const string RESOURCE_NAME = "Mellatra.Core.Resources.Strings";
        internal const string APP_NAME = "ESI-Mobile";
        internal const string DB_VERSION_NAME = "AA_2.6.7.db3";
        internal const string LOG_FILE_NAME = "AALog.txt";
        internal const int MAX_LOG_FILE_SIZE = 1048576; //1MB
        /// <summary>
        /// Passed to the rolling file sink together with MAX_LOG_FILE_SIZE, which bounds the log
        /// files at about 30 × 1 MB.
        /// </summary>
        internal const int MAX_ROLLING_LOG_FILES = 30;
        internal const int DOWNLOAD_BUFFER_SIZE = 8192; //8K
        internal static readonly TimeSpan HttpTimeout = TimeSpan.FromSeconds (90);

        /// <summary>
        /// Location-tracking settings, with separate GPS and Wi-Fi values; the GPS interval is 15
        /// seconds and the Wi-Fi interval 30.
        /// </summary>
        public static class GeoDispatch
        {
            public static readonly TimeSpan SendLocationHttpTimeout = TimeSpan.FromSeconds (8);
            public static int GpsAccuracy = 100;
            public static int WifiGpsAccuracy = 100;
            public static readonly double GpsFilter = 10;
            public static readonly double WifiGpsFilter = 10;
            public static readonly TimeSpan GpsInterval = TimeSpan.FromSeconds (15);
            public static readonly TimeSpan WifiGpsInterval = TimeSpan.FromSeconds (30);
        }
        public const int MAX_PHOTO_PIXEL_DIM = 1600;
        public const int MAX_PHOTO_QUALITY_PERCENT = 75;
        internal const string SUPPORT_EMAIL = "mobilesupport@fieldhub-one.example";
        public static string FileProviderAuthority = "com.angusanywhere.esi.fileprovider";
        public const string GOOGLE_ANALYTICS_TRACKING_ID = "UA-XXXXXXXX-X";
        public const int GOOGLE_ANALYTICS_DISPATCH_INTERVAL = 10;

        internal const LogEventLevel LOG_LEVEL = LogEventLevel.Debug;
        internal const bool LOG_SQL = false;
        internal const bool LOG_SQL_PARAMS = false;
        /// <summary>
        /// 240000 ms is four minutes.
        /// </summary>
        internal static int FILE_CACHE_CLEANUP_TIMER = 240000;
        internal static readonly TimeSpan WO_SYNC_TIME = TimeSpan.FromSeconds(90);
        internal static readonly TimeSpan WO_PM_SYNC_TIME = TimeSpan.FromSeconds(90);
        internal static readonly TimeSpan USER_SYNC_TIME = TimeSpan.FromMinutes(3);
        internal static readonly TimeSpan DEFAULT_SYNC_TIME = TimeSpan.FromMinutes(3);
        internal static readonly TimeSpan INSPECTION_SYNC_TIME = TimeSpan.FromSeconds(90);
        internal static readonly TimeSpan MAX_FILECACHE_AGE = TimeSpan.FromHours(24); //1 Day
		internal static readonly TimeSpan INSPECTION_PUSH_SYNC_TIME = TimeSpan.FromMinutes(1);

        static Constants() 
        {
            var rootDir = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
            DatabaseDirectory = System.IO.Path.Combine (rootDir, "data");
            LogDirectory = System.IO.Path.Combine (rootDir, "logs");
            // From API level 23, cache and unsynced files live under the app's personal folder; on
            // older devices they use fixed paths under /sdcard/aa.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                CacheDirectory = System.IO.Path.Combine(rootDir, "cache");
                UnSyncDirectory = System.IO.Path.Combine(rootDir, "unsync");
            }
            else
            {
                CacheDirectory = "/sdcard/aa/cache";
                UnSyncDirectory = "/sdcard/aa/unsync";
            }
        }
    }
}
