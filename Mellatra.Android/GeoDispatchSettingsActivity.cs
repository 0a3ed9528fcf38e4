/*
 * Android screen for turning geo dispatch on or off, choosing a GPS mode, setting working hours
 * per weekday and setting an away range. Every edit is written straight into the shared
 * GeoDispatchService resolved in OnCreate. OnCreate binds views and click handlers, then UpdateUI
 * sets section visibility from permission and location state and redraws the hour and away rows
 * from the service. Day switches and hour labels set the WorkDay field before opening the time
 * picker, and the WorkHours property then stores or removes that day's entry in the service's
 * Availability list. The away rows open a date-time picker that edits the Away record, which
 * ValidateAwayDates checks and copies back. Leaving by Back is blocked while the away dates are
 * invalid, and OnDestroy restarts the service and, when online, saves the config to the server in
 * the background.
 */
using System;
using Cirrious.CrossCore;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using AS.Google.Analytics.Droid;
using DayOfWeek = Mellatra.Employees.Api.Client.v2Models.GeoDispatch.DayOfWeek;
using SystemDayOfWeek = System.DayOfWeek;
using Android.OS;
using Android.App;
using Android.Content.PM;
using Mellatra.Android.Services;
using Mellatra.Core;
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api.Client.v2Models.GeoDispatch;
using Mellatra.Android.Activities.Controller;

namespace Mellatra.Android
{
    [Activity(Label = "GeoDispatchSettingsActivity", ScreenOrientation= ScreenOrientation.Portrait)]			
	public class GeoDispatchSettingsActivity : ScreenBase
	{
        /// <summary>
        /// Fragment tags passed to Show when the time picker and the date picker are opened.
        /// </summary>
        const string TIME_PICKER_TAG = "timePicker";
        const string DATE_PICKER_TAG = "datePicker";

        /// <summary>
        /// Day being edited by the time picker and the WorkHours property. None means no day is
        /// selected, and the WorkHours setter resets it to None after clearing a day.
        /// </summary>
        SystemDayOfWeek WorkDay = DayOfWeek.None;
        TextView geo_config_label;
        TextView geo_config_desc;
        TextView geo_gps_optimization_label;

        TextView geo_away_label;
        TextView geo_away_footnote_label;

        TextView geo_away_start_label;
        TextView geo_away_end_label;

        TextView geo_work_hours_label;
        TextView geo_monday_label;
        TextView geo_tuesday_label;
        TextView geo_thursday_label;
        TextView geo_wednesday_label;
        TextView geo_friday_label;
        TextView geo_saturday_label;
        TextView geo_sunday_label;
        TextView geo_work_hours_footnote;
        TextView geo_gpswifi_footnote;
        
        CheckBox geo_config_switch;
        CheckBox geo_config_away_switch;
        RadioGroup geoDispatchGPSOptimizationGroup;
        RadioButton geoDispatchGPSHighAccuracyRadio;
        RadioButton geoDispatchGPSBatterySavingRadio;

        CheckBox geo_workHours_Monday_Switch;
        CheckBox geo_workHours_Tuesday_Switch;
        CheckBox geo_workHours_Wednesday_Switch;
        CheckBox geo_workHours_Thursday_Switch;
        CheckBox geo_workHours_Friday_Switch;
        CheckBox geo_workHours_Saturday_Switch;
        CheckBox geo_workHours_Sunday_Switch;

        /// <summary>
        /// Shared settings store. Every control on this screen reads from it and writes to it
        /// directly, so edits land in the service before anything is sent to the server.
        /// </summary>
        GeoDispatchService geoDispatchService;


        RelativeLayout geoGPSOptimizationLayout;
        RelativeLayout geoAwayLayout;
        RelativeLayout geoWorkingHoursLayout;
        RelativeLayout geoMondayLayout;
        RelativeLayout geoTuesdayLayout;
        RelativeLayout geoWednesdayLayout;
        RelativeLayout geoThursdayLayout;
        RelativeLayout geoFridayLayout;
        RelativeLayout geoSaturdayLayout;
        RelativeLayout geoSundayLayout;
        RelativeLayout geoAwayStartLayout;
        RelativeLayout geoAwayEndLayout;

        TextView geoAwayFootnoteLabel;

        TextView geoAwayStartDateTime;
        TextView geoAwayEndDateTime;

        TextView geoMondayWorkHours;
        TextView geoTuesdayWorkHours;
        TextView geoWednesdayWorkHours;
        TextView geoThursdayWorkHours;
        TextView geoFridayWorkHours;
        TextView geoSaturdayWorkHours;
        TextView geoSundayWorkHours;

        /// <summary>
        /// Both pickers are created once in OnCreate and reused for every day and for both away
        /// ends. Each open registers its OK and Cancel callbacks again, so they see the current
        /// WorkDay or selection type.
        /// </summary>
        StartEndTimePickerDialog timePickerDialog;
        DateTimePickerDialog datePickerDialog;

        /// <summary>
        /// Result of the last ValidateAwayDates run; OnBackPressed refuses to leave while it is
        /// false.
        /// </summary>
        bool isAwayDatesValid = true;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.geo_dispatch_settings);
            // Connectivity is checked before any view is bound; if offline, the error dialog sends
            // the user back once it is dismissed.
            OnNetworkStatusChanged();
			FindViewById<ImageView>(Resource.Id.notification_settings_connection_label).Visibility = ViewStates.Invisible;

			SetHeaderTitle (AppGlobal.Resources.GetString("geo_dispatch_settings").ToUpper());
			SetHeaderBackgroundColor(Resource.Color.nav_bar_blue, null);
			// Resources.GetDimension returns pixels, so dividing by density turns, for example, 48
			// px at density 2.0 into 24 before it reaches the header setter.
			SetHeaderTitleFontSize(Resources.GetDimension(Resource.Dimension.header_view_title_text_size) / Resources.DisplayMetrics.Density);
			SetHeaderNoInternetTitleFontSize(Resources.GetDimension(Resource.Dimension.header_view_title_no_internet_text_size) / Resources.DisplayMetrics.Density);

            // Static texts come from the app's string resources, not from the layout.
            geo_config_label = FindViewById<TextView>(Resource.Id.geo_config_label);
            geo_config_label.Text = AppGlobal.Resources.GetString("geo_enable_label");

            geo_config_desc = FindViewById<TextView>(Resource.Id.geo_config_label_desc);
            geo_config_desc.Text = AppGlobal.Resources.GetString("geo_config_footnote");

            geo_gps_optimization_label = FindViewById<TextView>(Resource.Id.geo_gps_optimization_label);
            geo_gps_optimization_label.Text = AppGlobal.Resources.GetString("geo_gps_optimization_label");

            geo_away_label = FindViewById<TextView>(Resource.Id.geo_away_label);
            geo_away_label.Text = AppGlobal.Resources.GetString("geo_away_label");

            geo_away_footnote_label = FindViewById<TextView>(Resource.Id.geo_away_footnote_label);
            geo_away_footnote_label.Text = AppGlobal.Resources.GetString("geo_away_footnote_label");

            geo_away_start_label = FindViewById<TextView>(Resource.Id.geo_away_start_label);
            geo_away_start_label.Text = AppGlobal.Resources.GetString("geo_start_label");

            geo_away_end_label = FindViewById<TextView>(Resource.Id.geo_away_end_label);
            geo_away_end_label.Text = AppGlobal.Resources.GetString("geo_end_label");

            geo_work_hours_label = FindViewById<TextView>(Resource.Id.geo_work_hours_label);
            geo_work_hours_label.Text = AppGlobal.Resources.GetString("geo_working_hours_label");

            geo_monday_label = FindViewById<TextView>(Resource.Id.geo_monday_label);
            geo_monday_label.Text = AppGlobal.Resources.GetString("geo_monday_label");

            geo_tuesday_label = FindViewById<TextView>(Resource.Id.geo_tuesday_label);
            geo_tuesday_label.Text = AppGlobal.Resources.GetString("geo_tuesday_label");

            geo_wednesday_label = FindViewById<TextView>(Resource.Id.geo_wednesday_label);
            geo_wednesday_label.Text = AppGlobal.Resources.GetString("geo_wednesday_label");

            geo_thursday_label = FindViewById<TextView>(Resource.Id.geo_thursday_label);
            geo_thursday_label.Text = AppGlobal.Resources.GetString("geo_thursday_label");

            geo_friday_label = FindViewById<TextView>(Resource.Id.geo_friday_label);
            geo_friday_label.Text = AppGlobal.Resources.GetString("geo_friday_label");

            geo_saturday_label = FindViewById<TextView>(Resource.Id.geo_saturday_label);
            geo_saturday_label.Text = AppGlobal.Resources.GetString("geo_saturday_label");

            geo_sunday_label = FindViewById<TextView>(Resource.Id.geo_sunday_label);
            geo_sunday_label.Text = AppGlobal.Resources.GetString("geo_sunday_label");

            geo_work_hours_footnote = FindViewById<TextView>(Resource.Id.geo_work_hours_footnote);
            geo_work_hours_footnote.Text = AppGlobal.Resources.GetString("geo_work_hours_footnote");

            geo_gpswifi_footnote = FindViewById<TextView>(Resource.Id.geo_gpswifi_footnote);
            geo_gpswifi_footnote.Text = AppGlobal.Resources.GetString("geo_config_footnote_android");

            geoAwayStartLayout = FindViewById<RelativeLayout>(Resource.Id.geo_away_start_layout);
            geoAwayEndLayout = FindViewById<RelativeLayout>(Resource.Id.geo_away_end_layout);

            geoAwayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_away_layout);
            geoAwayStartDateTime = FindViewById<TextView>(Resource.Id.geo_away_start_datetime);
            geoAwayEndDateTime = FindViewById<TextView>(Resource.Id.geo_away_end_datetime);
            geoAwayFootnoteLabel = FindViewById<TextView>(Resource.Id.geo_away_footnote_label);

            geoWorkingHoursLayout = FindViewById<RelativeLayout>(Resource.Id.geo_working_hours_layout);
            geoMondayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_monday_layout);
            geoTuesdayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_tuesday_layout);
            geoWednesdayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_wednesday_layout);
            geoThursdayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_thursday_layout);
            geoFridayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_friday_layout);
            geoSaturdayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_saturday_layout);
            geoSundayLayout = FindViewById<RelativeLayout>(Resource.Id.geo_sunday_layout);

            geoGPSOptimizationLayout = FindViewById<RelativeLayout>(Resource.Id.geo_gps_optimization_layout);

            geo_config_switch = FindViewById<CheckBox>(Resource.Id.geo_config_switch_selector);
            geo_config_away_switch = FindViewById<CheckBox>(Resource.Id.geo_config_away_switch_selector);
            geoDispatchGPSOptimizationGroup = FindViewById<RadioGroup>(Resource.Id.geoDispatchGPSOptimizationGroup);
            geoDispatchGPSHighAccuracyRadio = FindViewById<RadioButton>(Resource.Id.geoDispatchGPSHighAccuracyRadio);
            geoDispatchGPSBatterySavingRadio = FindViewById<RadioButton>(Resource.Id.geoDispatchGPSBatterySavingRadio);

            geoDispatchGPSHighAccuracyRadio.Text = AppGlobal.Resources.GetString("geo_gpsoptimization_highaccuracy_label");
            geoDispatchGPSBatterySavingRadio.Text = AppGlobal.Resources.GetString("geo_gpsoptimization_batterysaving_label");
            // Both radios share one handler, which reads the group's checked id rather than the
            // sender, so it gives the same result for either button.
            geoDispatchGPSHighAccuracyRadio.Click += GeoDispatchGPSOptimizationGroup_Click;
            geoDispatchGPSBatterySavingRadio.Click += GeoDispatchGPSOptimizationGroup_Click;

            geoSundayWorkHours = FindViewById<TextView>(Resource.Id.geo_sunday_label_work_hours);
            geoMondayWorkHours = FindViewById<TextView>(Resource.Id.geo_monday_label_work_hours);
            geoTuesdayWorkHours = FindViewById<TextView>(Resource.Id.geo_tuesday_label_work_hours);
            geoWednesdayWorkHours = FindViewById<TextView>(Resource.Id.geo_wednesday_label_work_hours);
            geoThursdayWorkHours = FindViewById<TextView>(Resource.Id.geo_thursday_label_work_hours);
            geoFridayWorkHours = FindViewById<TextView>(Resource.Id.geo_friday_label_work_hours);
            geoSaturdayWorkHours = FindViewById<TextView>(Resource.Id.geo_saturday_label_work_hours);

            geo_workHours_Monday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_monday_switch);
            geo_workHours_Tuesday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_tuesday_switch);
            geo_workHours_Wednesday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_wednesday_switch);
            geo_workHours_Thursday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_thursday_switch);
            geo_workHours_Friday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_friday_switch);
            geo_workHours_Saturday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_saturday_switch);
            geo_workHours_Sunday_Switch = FindViewById<CheckBox>(Resource.Id.geo_work_hours_sunday_switch);

            // Later code reads this field with no null check, so the registered
            // IGeoDispatchService must be a GeoDispatchService for the as-cast to give a usable
            // value.
            geoDispatchService = Mvx.Resolve<IGeoDispatchService>() as GeoDispatchService;
			geo_config_switch.Click += OnGeoConfigSwitch_Click;
            geo_config_away_switch.Click += Geo_config_away_switch_Click;

            // All seven day switches share one handler, which tells the days apart by the view id.
            geo_workHours_Sunday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Monday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Tuesday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Wednesday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Thursday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Friday_Switch.Click += GeoWorkingHours_Click;
            geo_workHours_Saturday_Switch.Click += GeoWorkingHours_Click;

            // Tapping a day's hours label edits that day's times without toggling its switch.
            geoSundayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoMondayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoTuesdayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoWednesdayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoThursdayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoFridayWorkHours.Click += GeoWorkingHoursLabel_Click;
            geoSaturdayWorkHours.Click += GeoWorkingHoursLabel_Click;

            datePickerDialog = new DateTimePickerDialog();

            timePickerDialog = new StartEndTimePickerDialog();
            timePickerDialog.Title = AppGlobal.Resources.GetString("geo_times_dialog_title");

            // The master switch starts from the stored Enabled flag, but UpdateUI may still
            // uncheck it if permission or location services are missing.
            geo_config_switch.Checked = geoDispatchService.Enabled;
            
            // The GPS error prompt is not shown on open (false); it only appears when the user
            // flips the master switch.
            if (geoDispatchService.Enabled) UpdateUI(ViewStates.Visible, false);
            else UpdateUI(ViewStates.Invisible, false);
        }

        /// <summary>
        /// Turning the away switch on starts a fresh range from today 09:00 to tomorrow 09:00, at
        /// whatever hour it is tapped. For example, on the 5th it becomes the 5th 09:00 to the 6th
        /// 09:00. Turning it off clears the vacation in the service through the Away setter.
        /// </summary>
        private void Geo_config_away_switch_Click(object sender, EventArgs e)
        {
            if (geo_config_away_switch.Checked)
            {
                EnableAwayClick();
                Away = new EmployeeVacation
                {
                    DateFrom = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 00, 0),
                    DateTo = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 00, 0).AddDays(1)
                };
            }
            else
            {
                DisableAwayClick();
                Away = null;
            }
            // Redraws the rows and runs validation. A range created at 10:00 already has a past
            // start, but its end is still ahead, so it passes.
            UpdateAwayUI();
        }

		protected override void OnResume ()
		{
			base.OnResume ();
			// Set on every resume, not only when the screen is created.
			ScreenName= "Geo Dispatch Settings";
		}

        /// <summary>
        /// Connectivity is checked again whenever the window regains focus, for example after
        /// returning from a settings screen or closing a dialog.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (hasFocus)
            {
                OnNetworkStatusChanged();
            }
        }

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			// Re-update geo dispatch settings
			Task.Run(async() =>
			{
				// The save runs on a thread-pool task after base.OnDestroy, so the activity does
				// not wait for it.
				await UpdateConfig();
			});
		}

        /// <summary>
        /// Leaving is blocked while the away range is invalid. The message shown matches the failed
        /// check, and an end date in the past is tested before an end that is not after the start.
        /// </summary>
        public override void OnBackPressed()
        {
            if (isAwayDatesValid)
            {
                base.OnBackPressed();
            }
            else if (Away.DateTo <= DateTime.Now)
            {
                UiHelper .NotifyError (this, AppGlobal.Resources.GetString("geo_away_end_date_error"));
            }
            else if (Away.DateTo <= Away.DateFrom)
            {
                UiHelper.NotifyError(this, AppGlobal.Resources.GetString("geo_away_start_date_error"));
            }
        }

        /// <summary>
        /// Writes the mode straight to the service on every tap; the radio-to-mode mapping is in
        /// Radio2Mode.
        /// </summary>
        void GeoDispatchGPSOptimizationGroup_Click(object sender, EventArgs e)
        {
            geoDispatchService.GpsMode = Radio2Mode(this.geoDispatchGPSOptimizationGroup);
        }

        /// <summary>
        /// Backing field that holds whatever the last get or set produced.
        /// </summary>
        EmployeeAvailability _workHours;
        /// <summary>
        /// View of the service's Availability entry for the current WorkDay.
        /// </summary>
        public EmployeeAvailability WorkHours
        {
            get
            {
                // Looks up the entry for WorkDay. When none exists, a 09:00–17:00 default is
                // returned without being added, so reading never changes the list.
                _workHours = geoDispatchService.Availability.Find(a => a.DayOfWeek == WorkDay);

                if (_workHours == null)
                {
                    _workHours = new EmployeeAvailability
                    {
                        DayOfWeek = WorkDay,
                        TimeFrom  = TimeSpan.FromHours(9),
                        TimeTo    = TimeSpan.FromHours(17)
                    };
                }
                return _workHours;
            }
            set
            {
                // Any existing entry for the day is removed first, which keeps at most one entry
                // per day from this screen.
                geoDispatchService.Availability.RemoveAll(a => a.DayOfWeek == WorkDay);
                _workHours = value;
                // add null to indicate no availability
                if (_workHours != null && WorkDay != DayOfWeek.None)
                {
                    geoDispatchService.Availability.Add(_workHours);
                }
                else
                {
                    // A null value or an unset day ends here. The day's label is cleared before
                    // WorkDay goes back to None, because UpdateWorkdayUI picks the label by
                    // WorkDay. For example, unchecking Tuesday removes the Tuesday entry, blanks
                    // its label and leaves WorkDay at None.
                    UpdateWorkdayUI();
                    WorkDay = DayOfWeek.None;
                }
            }
        }

        EmployeeVacation _away;
        /// <summary>
        /// Vacation record shared with the service; the getter and setter keep the field and the
        /// service pointing at the same record.
        /// </summary>
        public EmployeeVacation Away
        {
            get
            {
                // Loaded lazily from the service whenever the backing field is null.
                if (_away == null)
                {
                    _away = geoDispatchService.Vacation;
                }

                return _away;
            }
            set
            {
                // A null assigned here also clears the vacation stored in the service.
                _away = value;
                geoDispatchService.Vacation = _away;
            }
        }

        /// <summary>
        /// Handler for the seven day switches: selects the day, then either opens the time picker
        /// or removes the day's hours.
        /// </summary>
        void GeoWorkingHours_Click(object sender, EventArgs e)
        {
            var switchControl = sender as CheckBox;

            // Maps the switch id to a day; an id outside these cases leaves WorkDay as it was.
            switch (switchControl.Id)
            {
                case Resource.Id.geo_work_hours_sunday_switch: WorkDay = DayOfWeek.Sunday; break;
                case Resource.Id.geo_work_hours_monday_switch: WorkDay = DayOfWeek.Monday; break;
                case Resource.Id.geo_work_hours_tuesday_switch: WorkDay = DayOfWeek.Tuesday; break;
                case Resource.Id.geo_work_hours_wednesday_switch: WorkDay = DayOfWeek.Wednesday; break;
                case Resource.Id.geo_work_hours_thursday_switch: WorkDay = DayOfWeek.Thursday; break;
                case Resource.Id.geo_work_hours_friday_switch: WorkDay = DayOfWeek.Friday; break;
                case Resource.Id.geo_work_hours_saturday_switch: WorkDay = DayOfWeek.Saturday; break;
            }

            // The event text carries the day name and whether the switch was set or cleared.
            GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackEvent("GeoDispatch", "Click Work Hour Enable/Disable for " + WorkDay.ToString(), switchControl.Checked ? "Set": "Clear", AppGlobal.IsOnline());
            
            // Click fires after the CheckBox has toggled, so Checked is the new state. A newly
            // checked day opens the time picker, and cancelling it unchecks the day again.
            if (switchControl.Checked)
            {
                SelectTime(switchControl, true);
            }
            else
            {
                // Removes the day's entry through the setter; the switch itself is already
                // unchecked.
                WorkHours = null;
            }
        }

        /// <summary>
        /// Handler for the hour labels; it maps the label to its day and switch and opens the time
        /// picker for that day.
        /// </summary>
        void GeoWorkingHoursLabel_Click(object sender, EventArgs e)
        {
            var label = sender as TextView;
            CheckBox switchControl = null;

            switch (label.Id)
            {
                case Resource.Id.geo_sunday_label_work_hours:
                    WorkDay = DayOfWeek.Sunday;
                    switchControl = geo_workHours_Sunday_Switch;
                    break;
                case Resource.Id.geo_monday_label_work_hours:
                    WorkDay = DayOfWeek.Monday;
                    switchControl = geo_workHours_Monday_Switch;
                    break;
                case Resource.Id.geo_tuesday_label_work_hours:
                    WorkDay = DayOfWeek.Tuesday;
                    switchControl = geo_workHours_Tuesday_Switch;
                    break;
                case Resource.Id.geo_wednesday_label_work_hours:
                    WorkDay = DayOfWeek.Wednesday;
                    switchControl = geo_workHours_Wednesday_Switch;
                    break;
                case Resource.Id.geo_thursday_label_work_hours:
                    WorkDay = DayOfWeek.Thursday;
                    switchControl = geo_workHours_Thursday_Switch;
                    break;
                case Resource.Id.geo_friday_label_work_hours:
                    WorkDay = DayOfWeek.Friday;
                    switchControl = geo_workHours_Friday_Switch;
                    break;
                case Resource.Id.geo_saturday_label_work_hours:
                    WorkDay = DayOfWeek.Saturday;
                    switchControl = geo_workHours_Saturday_Switch;
                    break;
            }
            
            // Passing false keeps the switch as it is on cancel. If the label id matched no case,
            // switchControl stays null and SelectTime returns without opening anything.
            SelectTime(switchControl, false);
        }


        /// <summary>
        /// Which end of the away range the shared date picker is editing.
        /// </summary>
        enum DateTimeSelectionType
        {
            Start,
            End
        }

        /// <summary>
        /// Set by the start and end row handlers just before SelectDateTime, which reads it both to
        /// set up the picker and inside its OK callback.
        /// </summary>
        DateTimeSelectionType _awayDateSelectionType;

        /// <summary>
        /// Subscribed only while EnableAwayClick is in effect, which happens only once Away holds a
        /// record.
        /// </summary>
        void GeoAwayStartDateSelection_Click(object sender, EventArgs e)
        {
            _awayDateSelectionType = DateTimeSelectionType.Start;
            SelectDateTime();
        }

        void GeoAwayEndDateSelection_Click (object sender  , EventArgs e)
        {
            _awayDateSelectionType = DateTimeSelectionType.End;
            SelectDateTime();
        }

        /// <summary>
        /// Master switch handler. It stores Enabled, asks for location permission when turned on,
        /// and shows or hides every other section.
        /// </summary>
        void OnGeoConfigSwitch_Click(object sender, EventArgs e)
        {
			var switchControl = sender as CheckBox;

			geoDispatchService.Enabled = switchControl.Checked;

            if (switchControl.Checked)
            {
				// When the permission callback runs, it marks the employee Available.
				geoDispatchService.RequestPermission(this, (permission) =>
				{
					geoDispatchService.EmployeeStatus = EmployeeStatus.Available;
				});

				// This check runs right after RequestPermission returns, not inside its callback.
				// If location services or permission are still missing at that point, Enabled goes
				// back to false.
				if (!geoDispatchService.LocationServicesEnabled || !geoDispatchService.PermissionGranted) geoDispatchService.Enabled = false;

                // Passing true shows the GPS error prompt when location or permission is missing.
                UpdateUI(ViewStates.Visible, true);
            }
            else
            {
                UpdateUI(ViewStates.Invisible, true);
            }
        }

        /// <summary>
        /// Applies one visibility to all dependent sections, then syncs the GPS radio, the hour
        /// rows and the away rows from the service.
        /// </summary>
        void UpdateUI(ViewStates viewState, bool notifyGPSError)
        {
            if (notifyGPSError) NotifyGPSError();

			// Missing permission or location overrides the requested state: the sections are
			// hidden, the master switch is unchecked and the service is stopped, whatever
			// viewState was passed in.
			if (!geoDispatchService.PermissionGranted || !geoDispatchService.LocationServicesEnabled)
			{
				viewState = ViewStates.Invisible;
				geo_config_switch.Checked = false;
				geoDispatchService.Stop();
			}

            geoAwayLayout.Visibility = viewState;
            geoWorkingHoursLayout.Visibility = viewState;
            geoMondayLayout.Visibility = viewState;
            geoTuesdayLayout.Visibility = viewState;
            geoWednesdayLayout.Visibility = viewState;
            geoThursdayLayout.Visibility = viewState;
            geoFridayLayout.Visibility = viewState;
            geoSaturdayLayout.Visibility = viewState;
            geoSundayLayout.Visibility = viewState;
            geoAwayLayout.Visibility = viewState;
            geoAwayStartLayout.Visibility = viewState;
            geoAwayEndLayout.Visibility = viewState;
            geoAwayFootnoteLabel.Visibility = viewState;
            geoGPSOptimizationLayout.Visibility = viewState;
            geo_work_hours_footnote.Visibility = viewState;
            
            // With the sections visible, a 09:00–17:00 entry is written for the current WorkDay.
            // While WorkDay is None, as on first open, the setter only removes any None entry and
            // adds nothing. If a day was edited last, that day's hours are set to 09:00–17:00.
            if (viewState == ViewStates.Visible)
            {
                WorkHours = new EmployeeAvailability
                {
                    DayOfWeek = WorkDay,
                    TimeFrom = TimeSpan.FromHours(9),
                    TimeTo = TimeSpan.FromHours(17)
                };
            }

            // Selects the radio matching the stored mode; the group's checked id is what
            // Radio2Mode reads back later.
            geoDispatchGPSOptimizationGroup.Check(Mode2Radio(geoDispatchService.GpsMode));

            // Redraws the hours from Availability, then the away rows, which also runs date
            // validation again.
            UpdateWorkHoursUI();
            UpdateAwayUI();
        }

		/// <summary>
		/// Shows at most one error dialog, with an option that opens the matching system settings
		/// screen.
		/// </summary>
		void NotifyGPSError()
		{
			var permissionError = false;
			var msg = string.Empty;

			// Location services being off is checked before permission, and the power-saving state
			// picks a different message for that case.
			if (!geoDispatchService.LocationServicesEnabled)
			{
                if (geoDispatchService.LocationPowerSavingEnabled)
                {
                    msg = AppGlobal.Resources.GetString("geo_notify_power_saving_on");
                }
                else
                {
                    msg = AppGlobal.Resources.GetString("geo_perm_services_error");
                }
				permissionError = false;
			}
			else if (!geoDispatchService.PermissionGranted)
			{
				msg = AppGlobal.Resources.GetString("geo_perm_denied_error_android");
				permissionError = true;
			}

			// Nothing is shown when both location services and permission are fine, because msg
			// stays empty.
			if (!string.IsNullOrEmpty(msg))
			{
				// The option opens the app's settings for a permission problem and the GPS
				// settings otherwise.
				UiHelper.NotifyErrorWithOption(this, msg, null, AppGlobal.Resources.GetString("open_settings"), () => 
				{
					if (permissionError)
					{
						geoDispatchService.OpenAppSettings();
					}
					else
					{
						geoDispatchService.OpenGpsSettings();
					}
				});

			}
		}

		/// <summary>
		/// Called from OnDestroy. It restarts the service, then, if online, saves the config on the
		/// server.
		/// </summary>
		async Task UpdateConfig()
		{
			Log.Information("GeoDispatch Settings: Updating Config...");

			// The restart runs before the online check, so it happens even when the server save is
			// skipped.
			geoDispatchService.Restart();

			if (!AppGlobal.IsOnline()) return;

            try
            {
                // An invalid result and a thrown exception show different messages; the exception
                // is not rethrown.
                var saveConfigResult = await geoDispatchService.UpdateConfig();
                if (!saveConfigResult.IsValid)
                {
                    UiHelper.NotifyError(this, AppGlobal.Resources.GetString("geo_error_title"));
                }
            }
            catch
            {
                UiHelper.NotifyError(this, AppGlobal.Resources.GetString("geo_save_config_error"));
            }
        }

        /// <summary>
        /// Syncs the away switch, texts and row clicks with the Away record, then validates it.
        /// </summary>
        void UpdateAwayUI()
        {
            // An expired vacation is treated like none: the switch is unchecked, the texts are
            // cleared and the rows stop reacting to taps.
            if (Away != null && !Away.Expired)
            {
                geoAwayStartDateTime.Visibility = ViewStates.Visible;
                geoAwayEndDateTime.Visibility = ViewStates.Visible;
                geo_config_away_switch.Checked = true;

                // Both texts are filled from the service's Vacation through the start and end
                // format strings.
                geoAwayStartDateTime.Text = string.Format (   AppGlobal.Resources.GetString("geo_away_start_date"),                  geoDispatchService.Vacation.DateFrom);
                geoAwayEndDateTime.Text   = string.Format (   AppGlobal.Resources.GetString("geo_away_end_date"),geoDispatchService.Vacation.DateTo);

                EnableAwayClick();
            }
            else
            {
                geo_config_away_switch.Checked = false;
                geoAwayStartDateTime.Text = string.Empty;
                geoAwayEndDateTime.Text = string.Empty;

                DisableAwayClick();
            }

            // Validation runs in both branches, so the text colours and isAwayDatesValid always
            // match the current record.
            ValidateAwayDates();
        }

        /// <summary>
        /// Rebuilds all seven day rows from the service's Availability list.
        /// </summary>
        void UpdateWorkHoursUI()
        {
            // Every day is cleared first, so a day with no entry ends up blank and unchecked.
            ResetWorkHourUI();
            foreach (var employeeAvailability in geoDispatchService.Availability)
            {
                UpdateEmployeeAvailability(employeeAvailability);
            }
        }

        /// <summary>
        /// Fills one day's label as "from - to" in 12-hour form and checks its switch. For example,
        /// 09:00 and 17:30 become "09:00 AM - 05:30 PM". An entry for None falls to the default
        /// branch and changes nothing.
        /// </summary>
        void UpdateEmployeeAvailability(EmployeeAvailability employeeAvailability)
        {
            switch (employeeAvailability.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    geoSundayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Sunday_Switch.Checked = true;
                    break;
                case DayOfWeek.Monday:
                    geoMondayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Monday_Switch.Checked = true;
                    break;
                case DayOfWeek.Tuesday:
                    geoTuesdayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Tuesday_Switch.Checked = true;
                    break;
                case DayOfWeek.Wednesday:
                    geoWednesdayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Wednesday_Switch.Checked = true;
                    break;
                case DayOfWeek.Thursday:
                    geoThursdayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Thursday_Switch.Checked = true;
                    break;
                case DayOfWeek.Friday:
                    geoFridayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    geo_workHours_Friday_Switch.Checked = true;
                    break;
                case DayOfWeek.Saturday:
                    geo_workHours_Saturday_Switch.Checked = true;
                    geoSaturdayWorkHours.Text = TimeSpanToFormattedString(employeeAvailability.TimeFrom) + " - " + TimeSpanToFormattedString(employeeAvailability.TimeTo);
                    break;
                default: //were not dealing with 'none'
                    break;
            }
        }

        /// <summary>
        /// Opens the date-time picker for the away end named by _awayDateSelectionType. Away must
        /// not be null here, which holds because the row handlers are only attached once a record
        /// exists.
        /// </summary>
        void SelectDateTime()
        {
            datePickerDialog.SetOnOK(result =>
            {
                if (this._awayDateSelectionType == DateTimeSelectionType.Start)
                {
                    // Seconds are set to zero, so picked times are whole minutes.
                    Away.DateFrom = new DateTime(result.Year, result.Month, result.Day, result.Hour, result.Minutes, 0);
                }
                else
                {
                    Away.DateTo = new DateTime(result.Year, result.Month, result.Day, result.Hour, result.Minutes, 0);
                }

                // Both labels are redrawn, even though only one end changed.
                geoAwayStartDateTime.Text = String.Format(AppGlobal.Resources.GetString("geo_away_start_date"), Away.DateFrom);
                geoAwayEndDateTime.Text   = String.Format(AppGlobal.Resources.GetString("geo_away_end_date"), Away.DateTo);
                // IsDisplayed is this screen's own flag, so it has to be reset on both OK and
                // cancel, or the next tap would not show the picker.
                datePickerDialog.IsDisplayed = false;
                
                ValidateAwayDates();
            });
            datePickerDialog.SetOnCancel(() =>
            {
                datePickerDialog.IsDisplayed = false;
            });

            // The picker title and starting values follow the chosen end, so it opens on the
            // current DateFrom or DateTo.
            if (this._awayDateSelectionType == DateTimeSelectionType.Start)
            {
                datePickerDialog.Title = AppGlobal.Resources.GetString("geo_start_date_dialog_title");
                datePickerDialog.SetControlValues(Away.DateFrom.Year, Away.DateFrom.Month, Away.DateFrom.Day, Away.DateFrom.Hour, Away.DateFrom.Minute);
            }
            else
            {
                datePickerDialog.Title = AppGlobal.Resources.GetString("geo_end_date_dialog_title");
                datePickerDialog.SetControlValues(Away.DateTo.Year, Away.DateTo.Month, Away.DateTo.Day, Away.DateTo.Hour, Away.DateTo.Minute);
            }

            // Skips Show while the flag says the picker is already up.
            if (!datePickerDialog.IsDisplayed)
            {
                datePickerDialog.Show(FragmentManager, DATE_PICKER_TAG);
                datePickerDialog.IsDisplayed = true;
            }
        }

        /// <summary>
        /// Opens the time picker for WorkDay. When updateStateOnCancel is true, cancelling flips
        /// the switch back to the state it had before the tap.
        /// </summary>
        void SelectTime(CheckBox sender, bool updateStateOnCancel)
        {
            if(sender == null)
            {
                return;
            }
            // The state is captured before the dialog opens, so the cancel callback can invert it.
            // For example, a switch just checked (true) goes back to false.
            bool checkedState = sender.Checked;

            timePickerDialog.SetOnOK(result =>
            {
                // OK always builds a new entry for the current WorkDay, and the WorkHours setter
                // replaces any old entry for that day.
                WorkHours = new EmployeeAvailability
                {
                    DayOfWeek = WorkDay,
                    TimeFrom = result.From,
                    TimeTo = result.To
                };

                // Colours the day's label and then redraws every row.
                ValidateWorkhours();
            });
            timePickerDialog.SetOnCancel(() =>
            {
                if (updateStateOnCancel)
                {
                    sender.Checked = !checkedState;
                }
            });

            // The picker opens on the day's stored hours, or on 09:00–17:00 when the day has none.
            if (WorkHours != null)
            {
                timePickerDialog.SetControlValues(WorkHours.TimeFrom, WorkHours.TimeTo);
            }

            // Replace the #timePicker fragment in the layout with our own.            
            if (!timePickerDialog.IsAdded)
            {
                // Showing a fragment that is already added would fail, so a second tap while the
                // picker is open does nothing.
                timePickerDialog.Show(FragmentManager, TIME_PICKER_TAG);
            }
        }

        /// <summary>
        /// Colours the away texts red or black, records the result in isAwayDatesValid and writes
        /// Away back to the service.
        /// </summary>
        void ValidateAwayDates()
        {
            // && binds tighter than ||, so the range is invalid when DateTo is not after DateFrom,
            // or when both ends are already past. With Away null, the lifted comparisons are false
            // and the range counts as valid. Example at noon: 08:00 to 10:00 today is invalid,
            // while 08:00 today to 09:00 tomorrow is valid.
            if (Away != null && Away.DateTo.CompareTo(Away.DateFrom) <= 0 || Away?.DateTo < DateTime.Now && Away?.DateFrom < DateTime.Now)
            {
                geoAwayStartDateTime.SetTextColor(global::Android.Graphics.Color.Red);
                geoAwayEndDateTime.SetTextColor(global::Android.Graphics.Color.Red);
                isAwayDatesValid = false;
            }
            else
            {
                geoAwayStartDateTime.SetTextColor(global::Android.Graphics.Color.Black);
                geoAwayEndDateTime.SetTextColor(global::Android.Graphics.Color.Black);
                isAwayDatesValid = true;
            }
        
            // Runs after every check, including when Away is null.
            geoDispatchService.Vacation = Away;
        }

        /// <summary>
        /// Colours the label of the day held by WorkHours, then redraws all day rows.
        /// </summary>
        void ValidateWorkhours()
        {
            switch (WorkHours.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    UpdateWorkHourTimesColor(geoSundayWorkHours);
                    break;
                case DayOfWeek.Monday:
                    UpdateWorkHourTimesColor(geoMondayWorkHours);
                    break;
                case DayOfWeek.Tuesday:
                    UpdateWorkHourTimesColor(geoTuesdayWorkHours);
                    break;
                case DayOfWeek.Wednesday:
                    UpdateWorkHourTimesColor(geoWednesdayWorkHours);
                    break;
                case DayOfWeek.Thursday:
                    UpdateWorkHourTimesColor(geoThursdayWorkHours);
                    break;
                case DayOfWeek.Friday:
                    UpdateWorkHourTimesColor(geoFridayWorkHours);
                    break;
                case DayOfWeek.Saturday:
                    UpdateWorkHourTimesColor(geoSaturdayWorkHours);
                    break;
            }

            // The colour is set before the redraw. UpdateWorkHoursUI only resets text and check
            // state, so the red or black colour survives it.
            UpdateWorkHoursUI();

        }

        /// <summary>
        /// Red when the end is not after the start, for example 18:00 to 09:00 or 09:00 to 09:00; a
        /// range that crosses midnight is shown as invalid.
        /// </summary>
        void UpdateWorkHourTimesColor(TextView textView)
        {
            if (WorkHours.TimeFrom >= WorkHours.TimeTo)
            {
                textView.SetTextColor(global::Android.Graphics.Color.Red);
            }
            else
            {
                textView.SetTextColor(global::Android.Graphics.Color.Black);
            }
        }

        /// <summary>
        /// Turns a time of day into 12-hour text. For example, 17:30 prints as "17:30:00", parses
        /// as today at 17:30 and comes back as "05:30 PM".
        /// </summary>
        string TimeSpanToFormattedString(TimeSpan timeSpan)
        {
            var tString = timeSpan.ToString();
            // A span of exactly one day prints as "1.00:00:00" (10 characters), and dropping the
            // first two leaves "00:00:00", which formats as 12:00 AM.
            if (tString.Length == "1.00:00:00".Length)
            {
                // remove the first day and decimal - we are only interested in hours minutes which should start at the first index to get HH:mm:ss
                tString = tString.Substring(2);
            }

            // DateTime.Parse reads the text as a time on today's date using the current culture;
            // only the time part is kept in the result.
            var parsedTimeSpan = DateTime.Parse(tString);
            return parsedTimeSpan.ToString("hh:mm tt"); // 12 hour string
        }

        /// <summary>
        /// Setting Checked from code does not raise Click, so clearing the switches here does not
        /// re-enter GeoWorkingHours_Click. Text colour is left as it was.
        /// </summary>
        void ResetWorkHourUI()
        {
            geoSundayWorkHours.Text = string.Empty;
            geoMondayWorkHours.Text = string.Empty;
            geoTuesdayWorkHours.Text = string.Empty;
            geoWednesdayWorkHours.Text = string.Empty;
            geoThursdayWorkHours.Text = string.Empty;
            geoFridayWorkHours.Text = string.Empty;
            geoSaturdayWorkHours.Text = string.Empty;

            geo_workHours_Monday_Switch.Checked = false;
            geo_workHours_Tuesday_Switch.Checked = false;
            geo_workHours_Wednesday_Switch.Checked = false;
            geo_workHours_Thursday_Switch.Checked = false;
            geo_workHours_Friday_Switch.Checked = false;
            geo_workHours_Saturday_Switch.Checked = false;
            geo_workHours_Sunday_Switch.Checked = false;
        }

        /// <summary>
        /// C# += adds one subscription per call, and DisableAwayClick's -= removes one.
        /// </summary>
        void EnableAwayClick()
        {
            geoAwayStartLayout.Click += GeoAwayStartDateSelection_Click;

            geoAwayEndLayout.Click += GeoAwayEndDateSelection_Click;
        }

        void DisableAwayClick()
        {
            geoAwayStartLayout.Click -= GeoAwayStartDateSelection_Click;

            geoAwayEndLayout.Click -= GeoAwayEndDateSelection_Click;
        }

        /// <summary>
        /// Any checked id other than battery saving, including -1 when nothing is checked, maps to
        /// high accuracy.
        /// </summary>
        GPSMode Radio2Mode(RadioGroup radioGroup)
        {
            switch (radioGroup.CheckedRadioButtonId)
            {
                case Resource.Id.geoDispatchGPSBatterySavingRadio: return GPSMode.BatterySaving;
                default: return GPSMode.HighAccuracy;
            }
        }

        /// <summary>
        /// Inverse of Radio2Mode: any mode other than BatterySaving selects the high-accuracy
        /// radio.
        /// </summary>
        int Mode2Radio(GPSMode mode)
        {
            switch (mode)
            {
                case GPSMode.BatterySaving: return Resource.Id.geoDispatchGPSBatterySavingRadio;
                default: return Resource.Id.geoDispatchGPSHighAccuracyRadio;
            }
        }

        /// <summary>
        /// Blanks only the label of the current WorkDay; None matches no case and changes nothing.
        /// </summary>
        void UpdateWorkdayUI()
        {
            switch (WorkDay)
            {
                case DayOfWeek.Sunday:
                    geoSundayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Monday:
                    geoMondayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Tuesday:
                    geoTuesdayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Wednesday:
                    geoWednesdayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Thursday:
                    geoThursdayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Friday:
                    geoFridayWorkHours.Text = string.Empty; break;
                case DayOfWeek.Saturday:
                    geoSaturdayWorkHours.Text = string.Empty; break;
            }
        }

        /// <summary>
        /// When offline, shows an error whose dismissal calls base.OnBackPressed. Inside the lambda
        /// this is ScreenBase's version, called directly, so this class's away-date check is
        /// skipped.
        /// </summary>
        void OnNetworkStatusChanged()
        {
            if (!AppGlobal.IsOnline())
            {
                UiHelper.NotifyError(this, AppGlobal.Resources.GetString("no_internet"), () =>
                {
                    base.OnBackPressed();
                });
            }
        }
    }
}
