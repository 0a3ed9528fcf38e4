/*
 * Holds the employee's geo-dispatch config in one in-memory copy, keeps it in the app's settings
 * as JSON and syncs it with the server through the config, status and location routes. The status
 * drives tracking: Available or Break registers a location listener on the GPS or network
 * provider, and any other status removes it. Each accurate fix goes from the listener through
 * OnLocationChanged into LastLocation, which raises LocationUpdated and posts the fix in the
 * background while tracking is on. Start and Stop also start and stop MellatraService, and
 * working-hours reminders are one-shot alarms whose broadcasts NotificationPublisher turns into
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using AndroidX.Core.App;
using Mellatra.Android.BroadcastReceivers;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Services;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Newtonsoft.Json;
using Serilog;
using ApiSaveResult = Mellatra.Employees.Api.Client.v2Models.SaveResult;
using ApiSaveResultError = Mellatra.Employees.Api.Client.v2Models.SaveResultError;
using GeoDayOfWeek = Mellatra.Employees.Api.Client.v2Models.GeoDispatch.DayOfWeek;
using AndroidNotificationCompat = AndroidX.Core.App.NotificationCompat;

namespace Mellatra.Android.Services
{
    /// <summary>
    /// Geo-dispatch on the phone: the employee's settings and status (kept on the server and in the app's
    /// settings), the foreground service that keeps tracking alive, the reports of the phone's location while the
    /// employee is available or on a break, and the reminders at the start and end of the working hours.
    /// </summary>
    public class GeoDispatchService : IGeoDispatchService
    {
        private const string ConfigRoute = "geodispatch/config";
        private const string StatusRoute = "geodispatch/status";
        private const string LocationRoute = "geodispatch/location";
        /// <summary>
        /// Key under which SaveConfig writes the config as JSON and LoadSavedConfig reads it back.
        /// </summary>
        private const string ConfigSettingKey = "GeoDispatchConfig";
        private const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        private const int LocationPermissionRequestCode = 4711;
        private const int ShiftNotificationIdBase = 7000;
        /// <summary>
        /// The ids run from 7000 to 7013, and CancelAllShiftNotifications cancels exactly that
        /// range.
        /// </summary>
        private const int ShiftNotificationCount = 14; // a start and an end for each day of the week
        /// <summary>
        /// A location post still running after eight seconds is cancelled, and the cancellation is
        /// only logged as a warning.
        /// </summary>
        private static readonly TimeSpan LocationPostTimeout = TimeSpan.FromSeconds(8);
        private static readonly string[] LocationPermissions =
        {
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessCoarseLocation
        };

        private readonly Context context;
        private readonly IHttpService httpService;
        private readonly ISettingsProvider settingsProvider;
        private readonly LocationListener locationListener;
        /// <summary>
        /// Every settings property reads and writes this copy; changes reach the settings only
        /// through SaveConfig and the server only through UpdateConfig or UpdateStatus.
        /// </summary>
        private GeoDispatchConfig config;
        private GeoLocation lastLocation;

        public event EventHandler<GeoLocationUpdateEventArgs> LocationUpdated;

        public GeoDispatchService(Context context, IHttpService httpService, ISettingsProvider settingsProvider)
        {
            this.context = context;
            this.httpService = httpService;
            this.settingsProvider = settingsProvider;
            // settingsProvider is assigned first because LoadSavedConfig reads from it; the one
            // listener instance is kept so RemoveUpdates can unregister the same object that was
            // registered.
            this.config = LoadSavedConfig();
            this.locationListener = new LocationListener(OnLocationChanged);
        }

        #region Settings

        public bool FeatureAvailable
        {
            get { return AppGlobal.User != null && AppGlobal.User.UsesGeoDispatch; }
        }

        public bool Enabled
        {
            get { return config.Enabled; }
            set { config.Enabled = value; }
        }

        public GPSMode GpsMode
        {
            get { return config.GpsMode; }
            set { config.GpsMode = value; }
        }

        public EmployeeStatus EmployeeStatus
        {
            get { return config.Status; }
            set { config.Status = value; }
        }

        public EmployeeVacation Vacation
        {
            get { return config.Vacation; }
            set { config.Vacation = value; }
        }

        public List<EmployeeAvailability> Availability
        {
            // An empty list is created and stored in config on first read, so callers never get
            // null and later items are saved with the config.
            get { return config.Availability ?? (config.Availability = new List<EmployeeAvailability>()); }
            set { config.Availability = value; }
        }

        public async Task FetchConfig()
        {
            if (!FeatureAvailable)
                return;

            // A null answer keeps the current config; a fetched config replaces it whole, dropping
            // unsaved local edits, and is saved at once.
            var fetched = await httpService.Get<GeoDispatchConfig>(ConfigRoute).ConfigureAwait(false);
            if (fetched != null)
            {
                config = fetched;
                SaveConfig();
            }
        }

        public async Task<SaveResult> UpdateConfig()
        {
            // The whole config is posted, but local settings are written only when the server
            // accepted it, so after a failure ResetConfig restores the last accepted copy.
            var answer = await httpService.Post<ApiSaveResult>(ConfigRoute, config).ConfigureAwait(false);
            var result = ToSaveResult(answer);
            if (result.IsValid)
                SaveConfig();
            return result;
        }

        public async Task<SaveResult> UpdateStatus(EmployeeStatus status)
        {
            // The status is stored and tracking switched before the server is asked, so tracking
            // follows the choice even when the post fails; the returned result reports only the
            // server's answer.
            EmployeeStatus = status;
            SaveConfig();
            if (status == EmployeeStatus.Available || status == EmployeeStatus.Break)
                StartLocationUpdates();
            else
                StopLocationUpdates();

            // The status goes to the server as its integer value.
            var answer = await httpService.Post<ApiSaveResult>(StatusRoute, (int)status).ConfigureAwait(false);
            return ToSaveResult(answer);
        }

        public void SaveConfig()
        {
            settingsProvider.SetValue(ConfigSettingKey, JsonConvert.SerializeObject(config));
            settingsProvider.Flush();
        }

        public void ResetConfig()
        {
            // Discards unsaved edits by reloading the saved copy; with nothing saved this yields a
            // fresh default config.
            config = LoadSavedConfig();
        }

        private GeoDispatchConfig LoadSavedConfig()
        {
            // A missing provider or empty value both fall back to a default config, as does JSON
            // that deserializes to null.
            var json = settingsProvider == null ? null : settingsProvider.GetValue(ConfigSettingKey);
            if (string.IsNullOrEmpty(json))
                return new GeoDispatchConfig();
            return JsonConvert.DeserializeObject<GeoDispatchConfig>(json) ?? new GeoDispatchConfig();
        }

        /// <summary>
        /// A null answer gives one invalid entry; an unsuccessful answer gives one entry per server
        /// error, or a generic one when the server listed none, so a failed save is never valid; a
        /// successful answer passes through unchanged.
        /// </summary>
        private static SaveResult ToSaveResult(ApiSaveResult answer)
        {
            var result = new SaveResult(answer);
            if (answer == null)
                return result.AddInvalid(string.Empty, "No answer from the server.");
            if (!answer.Success)
            {
                foreach (var error in answer.Errors ?? new ApiSaveResultError[0])
                    result.AddInvalid(error.Property ?? string.Empty, error.ErrorMessage);
                if (result.IsValid)
                    result.AddInvalid(string.Empty, "The server did not save the change.");
            }
            return result;
        }

        #endregion

        #region Permission and location services

        public bool PermissionGranted
        {
            // Either fine or coarse permission counts as granted; StartLocationUpdates checks fine
            // permission again to choose the GPS.
            get { return LocationPermissions.Any(p => context.CheckSelfPermission(p) == Permission.Granted); }
        }

        public bool LocationServicesEnabled
        {
            get
            {
                var locationManager = LocationManager;
                // True when the GPS or the network provider is on, false when both are off or no
                // location manager is available.
                return locationManager != null
                    && (locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider));
            }
        }

        /// <summary>
        /// The phone's battery-saving location mode: locations come from the network only, the GPS is off.
        /// </summary>
        public bool LocationPowerSavingEnabled
        {
            get
            {
                var locationManager = LocationManager;
                // For example GPS off and network on gives true, while both off gives false here
                // and also false for LocationServicesEnabled.
                return locationManager != null
                    && !locationManager.IsProviderEnabled(LocationManager.GpsProvider) && locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
        }

        private LocationManager LocationManager
        {
            get { return context.GetSystemService(Context.LocationService) as LocationManager; }
        }

        private AlarmManager AlarmManager
        {
            get { return context.GetSystemService(Context.AlarmService) as AlarmManager; }
        }

        /// <summary>
        /// Asks for the location permission; onGranted runs once it is granted.
        /// </summary>
        public void RequestPermission(Activity activity, Action<bool> onGranted)
        {
            // Already granted: the callback runs at once and no permission dialog is shown.
            if (PermissionGranted)
            {
                onGranted?.Invoke(true);
                return;
            }

            ActivityCompat.RequestPermissions(activity, LocationPermissions, LocationPermissionRequestCode);
            // The check is queued on the current thread's looper; the callback runs only if the
            // permission is granted by then, and never with false.
            new Handler().Post(() =>
            {
                if (PermissionGranted)
                    onGranted?.Invoke(true);
            });
        }

        public void OpenAppSettings()
        {
            // Opens the system details page of this app's package; NewTask is required to start an
            // activity from a context that may not be an activity.
            var intent = new Intent(global::Android.Provider.Settings.ActionApplicationDetailsSettings,
                global::Android.Net.Uri.FromParts("package", context.PackageName, null));
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        public void OpenGpsSettings()
        {
            var intent = new Intent(ActionLocationSourceSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        #endregion

        #region Tracking

        /// <summary>
        /// Guards the start and stop methods against double registration and gates the reports made
        /// by LastLocation.
        /// </summary>
        public bool TrackingLocation { get; private set; }

        /// <summary>
        /// The phone's last location. While tracking, each new location is reported to listeners and to the server.
        /// </summary>
        public GeoLocation LastLocation
        {
            get { return lastLocation; }
            set
            {
                lastLocation = value;
                // The value is stored even when not tracking, but listeners and the server hear of
                // it only while tracking; a null is stored without any report.
                if (value == null || !TrackingLocation)
                    return;
                LocationUpdated?.Invoke(this, new GeoLocationUpdateEventArgs(value));
                PostLocation(value);
            }
        }

        public void Start()
        {
            // With the feature unavailable or turned off, Start does nothing, not even start the
            // service.
            if (!FeatureAvailable || !Enabled)
                return;

            // A non-null instance means the service already runs, so it is started at most once
            // here.
            if (MellatraService.instance == null)
                MellatraService.StartService(context);

            // The same two statuses that UpdateStatus tracks.
            if (EmployeeStatus == EmployeeStatus.Available || EmployeeStatus == EmployeeStatus.Break)
                StartLocationUpdates();
        }

        public void Stop()
        {
            // Tracking and the service stop whatever Enabled says; only the reminders depend on
            // it.
            StopLocationUpdates();
            if (MellatraService.instance != null)
                MellatraService.StopService(context);
            // turned off by the user: no more working-hours reminders (Restart runs while it stays on, after Home set them)
            if (!Enabled)
                CancelAllShiftNotifications();
        }

        public void Restart()
        {
            // Stop then Start reapplies the current GpsMode and status; while Enabled stays true
            // the scheduled reminders are kept.
            Stop();
            Start();
        }

        /// <summary>
        /// Asks for the phone's location: from the GPS in high-accuracy mode, from Wi-Fi and cell networks in battery-saving mode.
        /// </summary>
        public void StartLocationUpdates()
        {
            // Does nothing when already tracking, so a GpsMode change takes effect only after
            // StopLocationUpdates or Restart; without any location permission nothing is
            // registered.
            if (TrackingLocation || !PermissionGranted)
                return;
            // The GPS needs fine permission; with coarse permission alone the network provider is
            // used even outside battery-saving mode.
            bool gps = GpsMode != GPSMode.BatterySaving
                && context.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted;
            var interval = gps ? Constants.GeoDispatch.GpsInterval : Constants.GeoDispatch.WifiGpsInterval;
            var filter = gps ? Constants.GeoDispatch.GpsFilter : Constants.GeoDispatch.WifiGpsFilter;
            // The interval is passed as milliseconds and the filter as the minimum distance in
            // metres between updates; callbacks arrive on the main looper.
            LocationManager.RequestLocationUpdates(gps ? LocationManager.GpsProvider : LocationManager.NetworkProvider,
                (long)interval.TotalMilliseconds, (float)filter, locationListener, Looper.MainLooper);
            TrackingLocation = true;
            Log.Information("GeoDispatch: location tracking started ({GpsMode})", GpsMode);
        }

        public void StopLocationUpdates()
        {
            if (!TrackingLocation)
                return;
            // Unregisters the same listener instance passed to RequestLocationUpdates.
            LocationManager.RemoveUpdates(locationListener);
            TrackingLocation = false;
            Log.Information("GeoDispatch: location tracking stopped");
        }

        /// <summary>
        /// A fix from the provider becomes the last location, unless it is coarser than the mode's accuracy.
        /// </summary>
        private void OnLocationChanged(Location location)
        {
            // The threshold follows GpsMode rather than the provider actually registered; a fix
            // whose accuracy radius is larger than the threshold is dropped and never reaches
            // LastLocation.
            int accuracy = GpsMode != GPSMode.BatterySaving ? Constants.GeoDispatch.GpsAccuracy : Constants.GeoDispatch.WifiGpsAccuracy;
            if (location.Accuracy > accuracy)
                return;
            // Location.Time is Unix milliseconds, so the timestamp is built with an offset of
            // zero.
            LastLocation = new GeoLocation(DateTimeOffset.FromUnixTimeMilliseconds(location.Time), location.Latitude, location.Longitude)
            {
                Accuracy = location.Accuracy
            };
        }

        /// <summary>
        /// Derives from Java.Lang.Object so Android can call it as an ILocationListener; it
        /// forwards each fix to the delegate given at construction.
        /// </summary>
        private sealed class LocationListener : Java.Lang.Object, ILocationListener
        {
            private readonly Action<Location> onLocationChanged;

            public LocationListener(Action<Location> onLocationChanged)
            {
                this.onLocationChanged = onLocationChanged;
            }

            public void OnLocationChanged(Location location)
            {
                onLocationChanged(location);
            }
        }

        private void PostLocation(GeoLocation location)
        {
            // Offline fixes are dropped, not queued for later.
            if (!AppGlobal.IsOnline())
                return;

            // The post is not awaited, so the LastLocation setter returns at once; a timeout or
            // any exception is only logged, and posts may overlap.
            Task.Run(async () =>
            {
                try
                {
                    using (var timeout = new CancellationTokenSource(LocationPostTimeout))
                        await httpService.Post<ApiSaveResult>(LocationRoute, location, timeout.Token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "GeoDispatch: location {Location} not reported", location);
                }
            });
        }

        #endregion

        #region Shift notifications

        /// <summary>
        /// Reminds the employee at the next start and end of each day's working hours (within the coming week).
        /// </summary>
        public void ScheduleShiftNotifications()
        {
            // Local time, so the reminders follow the phone's time zone.
            var now = DateTime.Now;
            // Two ids per availability entry, in list order; entries with DayOfWeek None are
            // skipped and take no id.
            int id = ShiftNotificationIdBase;
            foreach (var day in Availability.Where(a => a.DayOfWeek != GeoDayOfWeek.None))
            {
                ScheduleShiftNotification(id++, NextTime(now, day.DayOfWeek, day.TimeFrom), AppGlobal.Resources.GetString("geo_start_label"), day.TimeFrom);
                ScheduleShiftNotification(id++, NextTime(now, day.DayOfWeek, day.TimeTo), AppGlobal.Resources.GetString("geo_end_label"), day.TimeTo);
            }
        }

        public void CancelAllShiftNotifications()
        {
            for (int id = ShiftNotificationIdBase; id < ShiftNotificationIdBase + ShiftNotificationCount; id++)
                AlarmManager.Cancel(ShiftAlarm(id, null));
        }

        /// <summary>
        /// The notification is built now and travels in the alarm's intent, with text such as the
        /// label followed by 08:30 for a time of 8 hours 30 minutes.
        /// </summary>
        private void ScheduleShiftNotification(int id, DateTime at, string label, TimeSpan time)
        {
            var notification = new AndroidNotificationCompat.Builder(context, NotificationPublisher.NOTIFICATION_CHANNEL_ID)
                .SetContentTitle(AppGlobal.Resources.GetString("geo_working_hours_label"))
                .SetContentText(string.Format("{0} {1:hh\\:mm}", label, time))
                .SetSmallIcon(Resource.Drawable.icon_notification_small)
                .Build();
            // One-shot alarm that wakes the device; the local time is turned into Unix
            // milliseconds with the local offset, and it does not repeat on its own.
            AlarmManager.Set(AlarmType.RtcWakeup, new DateTimeOffset(at).ToUnixTimeMilliseconds(), ShiftAlarm(id, notification));
        }

        /// <summary>
        /// The broadcast that has NotificationPublisher post the shift notification; alarms know it by its id alone.
        /// </summary>
        private PendingIntent ShiftAlarm(int id, Notification notification)
        {
            var intent = new Intent(context, typeof(NotificationPublisher));
            intent.PutExtra(NotificationPublisher.NOTIFICATION_ID, id);
            intent.PutExtra(NotificationPublisher.NOTIFICATION, notification);
            // The id is also the request code, so scheduling an id again replaces its extras
            // through UpdateCurrent, and Cancel with a null notification matches it because intent
            // matching ignores extras.
            return PendingIntent.GetBroadcast(context, id, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
        }

        private static DateTime NextTime(DateTime now, System.DayOfWeek day, TimeSpan time)
        {
            // Days until the weekday: with now Friday (5) at 10:00 and day Monday (1), (1 - 5 + 7)
            // % 7 = 3 gives Monday 08:00 for a time of 08:00.
            var at = now.Date.AddDays(((int)day - (int)now.DayOfWeek + 7) % 7) + time;
            // A time already past today, such as Friday 09:00 when it is Friday 10:00, moves to
            // the same time next week.
            return at > now ? at : at.AddDays(7);
        }

        #endregion
    }
}
