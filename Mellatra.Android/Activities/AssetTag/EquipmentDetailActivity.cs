/*
 * Shows one equipment item, received as JSON in the launching intent, on a two-tab screen that
 * switches between its work-order list and its details. OnCreate deserializes the equipment,
 * builds the views, and fills in the title and address; if the device is offline it shows a
 * blocking dialog. OnResume reloads the work orders every time the screen returns to the front.
 * Tapping a work order routes on its type, its assignee and its dispatch date to a prompt, a
 * permission notice or the detail screen. Assign, dispatch and convert actions run asynchronously
 * and reload the list when they finish, whether they succeed or fail. All popups share the single
 * alert field.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;

using static Android.Views.View;
using Mellatra.Employees.Api.Models;
using Mellatra.Android.Activities.AssetTag.Views;
using Mellatra.Core;
using Newtonsoft.Json;
using Boolean = System.Boolean;
using String = System.String;

namespace Mellatra.Android.Activities.AssetTag
{
	[Activity (Label = "EquipmentDetailActivity.cs", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
	public class EquipmentDetailActivity : ScreenMenu, IListenTabSelection, IListenCreateClick, IListenWoSelection, IListenFooterSelection 
	{
		/// <summary>
		/// Intent extra keys. INTENT_KEY_EQUIP_DETAIL carries the equipment as JSON into this
		/// screen, INTENT_KEY_EQUIP_DETAIL_CREATE_WO carries the same JSON to the create screen,
		/// and INTENT_KEY_INVOKED_FROM_EQUIPMENT_DETAIL is set to true when PMDetail is opened from
		/// here.
		/// </summary>
		public static string INTENT_KEY_EQUIP_DETAIL = "key_to_pass_equipment_object_to_detail";
		public static string INTENT_KEY_EQUIP_DETAIL_TO_DONE = "key_to_convey_wo_done_screen_about_redirection_from_equip_detail";
		public static string INTENT_KEY_EQUIP_DETAIL_CREATE_WO = "key_to_pass_equipment_object_to_create_wo";
		public static string INTENT_KEY_INVOKED_FROM_EQUIPMENT_DETAIL = "key_to_invoke_pm_detail_page_from_equip_detail";

        /// <summary>
        /// The one dialog shown by this screen. Every popup dismisses the previous one before
        /// replacing this field, so no more than one of them is visible at a time.
        /// </summary>
        AlertDialog alert;

		/// <summary>
		/// Connectivity broadcast receiver registered on the application context. OnDestroy must
		/// unregister it and detach its handler.
		/// </summary>
		private NetworkConnectionStatusUpdate _networkConnectionStatusUpdate;

		BiTabControl biTabControl;
		EquipmentDetailTitleView equipmentDetailTitleView;
		LinearLayout equipWOLayout, equipDetailLayout;
		Equipment equipment;
		EquipmentDetailView equipmentDetailView;
		EquipmentDetailInactiveView equipmentDetailInactiveView;
		EquipmentDetailWOView equipmentDetailWOView;

		/// <summary>
		/// RequestWindowFeature has to come before any content is set on Android. contentLayout is
		/// assigned before base.OnCreate runs, so the base class already has it when it starts.
		/// </summary>
		protected override void OnCreate (Bundle bundle) {
			this.RequestWindowFeature (WindowFeatures.NoTitle);

			Window.SetFlags (WindowManagerFlags.LayoutNoLimits, WindowManagerFlags.LayoutNoLimits);
			
			contentLayout = Resource.Layout.activity_equipment;
			
			base.OnCreate (bundle);


			_networkConnectionStatusUpdate = new NetworkConnectionStatusUpdate();
			// The same handler is attached both to this receiver's instance event and, below, to
			// the static NetworkStatusChanged event. OnDestroy removes both, because a static
			// subscription would keep this activity reachable.
			_networkConnectionStatusUpdate.OnNetworkStatusChanged += OnNetworkStatusChanged;

			global::Android.App.Application.Context.RegisterReceiver(_networkConnectionStatusUpdate,
				new IntentFilter(ConnectivityManager.ConnectivityAction));
			
			NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;

			SetHeaderTitle(AppGlobal.Resources.GetString("Equipment").ToUpper());
			SetHeaderBackgroundColor (Resource.Color.sec_equip_color);

			// This must run before initViews, because EquipmentDetailView is built with the
			// deserialized equipment.
			equipment = JsonConvert.DeserializeObject<Equipment>(Intent.GetStringExtra(INTENT_KEY_EQUIP_DETAIL));

			initViews();

			biTabControl.SetPage1Title(AppGlobal.Resources.GetString("Work_Orders"));
			biTabControl.SetPage2Title(AppGlobal.Resources.GetString("Details"));
			biTabControl.SelectPage1();

			if (equipment != null) {
				equipmentDetailTitleView.SetEquipName(equipment.Description);

				// Address parts are joined with " - " only when present. For example, BuildingName
				// "B1", Floor "2" and an empty Suite give "B1 - 2". An empty BuildingName with
				// Floor "2" gives " - 2".
				String address = "";
				if (!String.IsNullOrEmpty (equipment.BuildingName)) {
					address = address + equipment.BuildingName;
				} 

				if (!String.IsNullOrEmpty (equipment.Floor)) {
					address = address + " - " + equipment.Floor;
				}

				if (!String.IsNullOrEmpty (equipment.Suite)) {
					address = address + " - " + equipment.Suite;
				}
 
				equipmentDetailTitleView.SetEquipAddress (address);

				// Inactive equipment shows the inactive banner and disables work-order creation in
				// the title view. Active equipment hides the banner and enables creation.
				if (equipmentDetailInactiveView != null && equipmentDetailTitleView != null && equipment != null) {
					equipmentDetailInactiveView.ShowView (!equipment.IsActive);
					equipmentDetailTitleView.enableWOCreation (equipment.IsActive);
				}
			}

			// When the screen opens offline, a non-cancelable dialog appears whose only button
			// finishes this screen and starts Home.
			if (!AppGlobal.IsOnline ()) {
				AlertDialog.Builder dlg = new AlertDialog.Builder (this);
				dlg.SetCancelable (false);
				dlg.SetTitle (AppGlobal.Resources.GetString ("no_internet_create_warning"));
				dlg.SetPositiveButton (AppGlobal.Resources.GetString ("OK"), delegate(object s, DialogClickEventArgs e) {
					Finish();
					StartActivity (typeof(Home));
				});
				dlg.Show ();
			}
		}

		/// <summary>
		/// Only disconnect events act here. Reconnection events are ignored, so an error dialog
		/// that is already open stays until the user presses OK.
		/// </summary>
		void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs networkStatusChangedEventArgs)
		{
			if (networkStatusChangedEventArgs.isConnect) return;

			showNetworkError();
		}

		private void initViews () {
			equipDetailLayout = FindViewById<LinearLayout> (Resource.Id.equip_detail_layout);
			equipWOLayout = FindViewById<LinearLayout> (Resource.Id.equip_wo_layout);

			biTabControl = new BiTabControl(this);

			equipmentDetailTitleView = new EquipmentDetailTitleView(this);

			equipmentDetailView = new EquipmentDetailView (this, equipment);
			// All six validate flags are cleared before RefreshValues, so the refresh runs with
			// every one of them off.
			equipmentDetailView.systemValidateInfo = false;
			equipmentDetailView.makeValidateInfo = false;
			equipmentDetailView.modelValidateInfo = false;
			equipmentDetailView.assetCodeValidateInfo = false;
			equipmentDetailView.serialValidateInfo = false;
			equipmentDetailView.detailsValidateInfo = false;
			equipmentDetailView.RefreshValues ();

			equipmentDetailInactiveView = new EquipmentDetailInactiveView(this);
			equipmentDetailWOView = new EquipmentDetailWOView(this);
		}

		private void showWOListPage () {
			// The two tabs share the screen by swapping visibility. Gone removes the hidden layout
			// from measurement, not just from view.
			equipWOLayout.Visibility = ViewStates.Visible;
			equipDetailLayout.Visibility = ViewStates.Gone;
		}

		private void showEquipDetailPage () {
			equipWOLayout.Visibility = ViewStates.Gone;
			equipDetailLayout.Visibility = ViewStates.Visible;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// paused is cleared before the online check, because showNetworkError does nothing
			// while paused is true.
			GlobalHelper.InvokedFromEquipmentDetail = false;
			paused = false;
			SetHeaderBackgroundColor (Resource.Color.sec_equip_color);

			if (!AppGlobal.IsOnline ()) {
				showNetworkError ();
			}

			// Reloading on every resume makes changes made on screens opened from here appear when
			// the user comes back.
			if (equipment != null) {
				fetchWorkOrders (equipment);
			}
		}

		/// <summary>
		/// Does nothing while the activity is paused. The dialog is built inside RunOnUiThread, so
		/// the network event handler can call this as well as the lifecycle methods. Pressing OK
		/// finishes this screen and opens Home with ClearTop.
		/// </summary>
		private void showNetworkError () {
			if (!paused) {
				RunOnUiThread(() =>
				{
					if (alert != null)
						alert.Dismiss();
					alert = new AlertDialog.Builder(this)
						.SetTitle(AppGlobal.Resources.GetString("Error").ToUpper())
						.SetMessage(AppGlobal.Resources.GetString("no_internet"))
						.SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) =>
						{
							Finish();
							var intent = new Intent(this, typeof(Home));
							intent.AddFlags(ActivityFlags.ClearTop);
							StartActivity(intent);
						})
						.SetCancelable(false)
						.Create();

					alert.Show();
				});
			}
		}

		/// <summary>
		/// Starts true, so a network event that arrives before the first OnResume shows no dialog.
		/// </summary>
		bool paused = true;
		protected override void OnPause()
		{
			base.OnPause();
			paused = true;
		}

		protected override void OnDestroy()
		{
			// Both subscriptions are removed and the receiver is unregistered before
			// base.OnDestroy. Setting the field to null makes a repeated call skip the unregister.
			NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;
			if (_networkConnectionStatusUpdate != null) {
				_networkConnectionStatusUpdate.OnNetworkStatusChanged -= OnNetworkStatusChanged;
				global::Android.App.Application.Context.UnregisterReceiver(_networkConnectionStatusUpdate);
				_networkConnectionStatusUpdate = null;
			}
			base.OnDestroy();
		}

		/// <summary>
		/// Tab callbacks: page 1 is the work-order list and page 2 is the details view. Each one
		/// also logs a screen view together with the current online state.
		/// </summary>
		public void OnSelectedPage1(){
			showWOListPage();
			AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("YOUR_ANALYTICS_TRACKING_ID",
				10)
				.TrackScreenView(AnalyticsConstants.Screens.EQ_WORKORDERS,AppGlobal.IsOnline());


		}

		public void OnSelectedPage2(){
			showEquipDetailPage();
		    AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("YOUR_ANALYTICS_TRACKING_ID",
				10)
				.TrackScreenView(AnalyticsConstants.Screens.EQ_DETAILS,AppGlobal.IsOnline());


		}

		public void OnCreateClicked(){
			// Users without ShowPM get no response to the create click. Otherwise the current
			// equipment is serialized again and passed to the on-demand create screen.
			if (AppGlobal.User.ShowPM) {
			    AS.Google.Analytics.Droid.GoogleAnalyticsTracker.GetInstance("YOUR_ANALYTICS_TRACKING_ID",
			            10)
			        .TrackEvent(AnalyticsConstants.Events.CREATE_WORK_ORDER,"",AppGlobal.IsOnline());

				Intent intent = new Intent(this, typeof(Mellatra.Android.Activities.Create.CreateOnDemandWo));
				intent.PutExtra(INTENT_KEY_EQUIP_DETAIL_CREATE_WO, JsonConvert.SerializeObject(equipment));
				StartActivity(intent);
			}
		}

		/// <summary>
		/// Shows the loading indicator, then requests work orders by the equipment ID as a string.
		/// Any exception while binding the result, such as a null list, is caught, so StopLoading
		/// still runs.
		/// </summary>
		private void fetchWorkOrders (Equipment equipment){
			UiHelper.StartLoading (this, AppGlobal.Resources.GetString("loading"));
			UiHelper.DataBindAsync( this, Data.Equipments.GetWorkOrdersForEquipments(equipment.ID.ToString()), 

                (List<EquipmentWorkOrder> result) =>
                {
					try {
						equipmentDetailWOView.setAdapterToList (result.ToArray ());
					} catch(Exception) {
						
					}
					UiHelper.StopLoading (this);

					}
			);
		}

		/// <summary>
		/// WorkOrderAssigned and WorkOrderVirtual follow the same path. If the order is mine and
		/// its DispatchDate equals 1/1/1900, the not-dispatched prompt opens with isVirtual false.
		/// If it is mine with any other date, the detail screen opens. If it is not mine, the
		/// unassigned prompt opens. WorkOrderRequest passes isVirtual true everywhere, and a
		/// dispatched one shows an information prompt instead of the detail screen. Any other type
		/// does nothing.
		/// </summary>
		public void OnWoSelected (EquipmentWorkOrder equipmentWorkOrder) {

			switch (equipmentWorkOrder.WorkOrderType) {
				case Employees.Api.Models.WorkOrderType.WorkOrderAssigned:
					if(isWorkOrderAssignedToMyself(equipmentWorkOrder)) {
                            if (DateTime.Compare(equipmentWorkOrder.DispatchDate,Convert.ToDateTime("1/1/1900")) == 0)
                            {
                                OnSelectedAssignedWo(false,equipmentWorkOrder);
                            }
                            else
                            {
                                ShowWODetail(equipmentWorkOrder.Id);
                            }

					} else {
						OnSelectedUnAssignedWo(false,equipmentWorkOrder);
					}
					break;
				case Employees.Api.Models.WorkOrderType.WorkOrderVirtual:
					if(isWorkOrderAssignedToMyself(equipmentWorkOrder)) {
                            if (DateTime.Compare(equipmentWorkOrder.DispatchDate,Convert.ToDateTime("1/1/1900")) == 0)
                            {
                                OnSelectedAssignedWo(false,equipmentWorkOrder);
                            }
                            else
                            {
                                ShowWODetail(equipmentWorkOrder.Id);
                            }

					} else {
						OnSelectedUnAssignedWo(false,equipmentWorkOrder);
					}
					break;
				case Employees.Api.Models.WorkOrderType.WorkOrderRequest:
					if(isWorkOrderAssignedToMyself(equipmentWorkOrder)) {
                            if (DateTime.Compare(equipmentWorkOrder.DispatchDate,Convert.ToDateTime("1/1/1900")) == 0)
                            {
                                OnSelectedAssignedWo(true,equipmentWorkOrder);
                            }
                            else
                            {
                                OnSelectedAssignedDispatchedWo(true, equipmentWorkOrder);
                            }

					} else {
						OnSelectedUnAssignedWo(true,equipmentWorkOrder);
					}
					break;
			}

		}

		/// <summary>
		/// Information-only prompt. The OK button converts the schedule to a real work order only
		/// when isVirtual is true; otherwise OK just closes the dialog.
		/// </summary>
		private void OnSelectedAssignedDispatchedWo(bool isVirtual,EquipmentWorkOrder equipmentWorkOrder = null) {
			RunOnUiThread(() => {          
                if (alert != null)
                    alert.Dismiss();
                alert = new AlertDialog.Builder(this)        
					.SetMessage(AppGlobal.Resources.GetString("clicked_assigned_wo"))
				    .SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) => {
						if(isVirtual){
							convertVirtualToRealWo(equipmentWorkOrder.Id,equipmentWorkOrder.ScheduleDate);
						}
					})
                    .SetCancelable(false)
                    .Create();

                alert.Show();
			});
		}

		/// <summary>
		/// The Dispatch button either turns a schedule into a real work order, using the Id as the
		/// schedule id plus its ScheduleDate, or assigns and dispatches an existing order. Cancel
		/// does nothing.
		/// </summary>
		private void OnSelectedAssignedWo(bool isVirtual,EquipmentWorkOrder equipmentWorkOrder = null) {
			RunOnUiThread(() => {          
                if (alert != null)
                    alert.Dismiss();
                alert = new AlertDialog.Builder(this)        
                    .SetMessage(AppGlobal.Resources.GetString("clicked_not_dispatched_wo"))
				    .SetPositiveButton(AppGlobal.Resources.GetString("Dispatch"), (a, b) => {
						if(isVirtual){
							convertVirtualToRealWo(equipmentWorkOrder.Id,equipmentWorkOrder.ScheduleDate);
						}else{
							AssignAndDispatchWo(equipmentWorkOrder);
						}
					})
                    .SetNegativeButton(AppGlobal.Resources.GetString("CANCEL"), (a, b) => { })
                    .SetCancelable(false)
                    .Create();

                alert.Show();
			});
		}

		private void OnSelectedUnAssignedWo(bool isVirtual,EquipmentWorkOrder equipmentWorkOrder) {

			// Only users whose IsAvailablePM is true get the assign-to-myself prompt. Everyone
			// else sees the permission notice.
			if (AppGlobal.User.IsAvailablePM) {
				RunOnUiThread (() => {          
                    if (alert != null)
                        alert.Dismiss();
                    alert = new AlertDialog.Builder (this)        
						.SetMessage (AppGlobal.Resources.GetString ("clicked_unassigned_wo"))
						.SetPositiveButton (AppGlobal.Resources.GetString ("assign_to_myself"), (a, b) => {
							if (isVirtual) {
								convertVirtualToRealWo(equipmentWorkOrder.Id,equipmentWorkOrder.ScheduleDate);
							} else {
								AssignAndDispatchWo (equipmentWorkOrder);
							}
						})
                        .SetNegativeButton(AppGlobal.Resources.GetString("CANCEL"), (a, b) => { })
                        .SetCancelable(false)
                        .Create();

                    alert.Show();
                });
			} else {
				showInedequatePermissionPopUp();
			}
		}

		private Boolean isWorkOrderAssignedToMyself(EquipmentWorkOrder equipmentWorkOrder) {
			if (equipmentWorkOrder.AssignedToEmployeeId == AppGlobal.User.EmployeeID) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pairs the logged-in employee with the work order. The server result goes to
		/// OnActionReturn, which reloads the list.
		/// </summary>
		protected void AssignAndDispatchWo(EquipmentWorkOrder equipmentWorkOrder)
		{
			var ids = new DispatchArgs{
				EmployeeID = AppGlobal.User.EmployeeID,
				WorkOrderID = equipmentWorkOrder.Id
			};
			UiHelper.DataBindAsync(this, Data.PmWorkOrders.AssignWODispatch(ids),
				(x) => OnActionReturn(x));
		}

        /// <summary>
        /// Error keys are checked in order: WorkOrderCancelled, then WorkOrder, then
        /// WoDispatchFailed. Failing all three, every error value is joined with a newline after
        /// each, so {A:"x", B:"y"} shows "x\ny\n". The list is reloaded on both success and
        /// failure.
        /// </summary>
        void OnActionReturn(Mellatra.Core.SaveResult result)
        {
			if (result.IsValid) {
				fetchWorkOrders(equipment);
        	} else {
        		if (result.Errors.Keys.Contains ("WorkOrderCancelled")) {
        			UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("work_order_cancelled_error"));
					} else if( result.Errors.Keys.Contains ("WorkOrder")) {
						UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("work_order_completed_error"));
					} else if( result.Errors.Keys.Contains ("WoDispatchFailed")) {
						UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("DispatchFailed"));
					} else {
				    var msg = string.Empty;
				    result.Errors.Each(x => msg = msg + x.Value + System.Environment.NewLine);
				    UiHelper.NotifyError(this, msg);
				}

				fetchWorkOrders(equipment);
        	}
        }

		/// <summary>
		/// Uses the Employees.Api SaveResult, which reports Success, unlike the Core SaveResult
		/// with IsValid used in OnActionReturn. WoDispatchFailed gets its own message, and every
		/// other failure gets the contact-support message.
		/// </summary>
		private void convertVirtualToRealWo(int scheduleId,DateTime scheduleDate){
			UiHelper.DataBindAsync (this, Data.PmWorkOrders.GenerateRealWorkOrder((scheduleId),scheduleDate),
				(Employees.Api.Models.SaveResult saved) => {
					if(saved.Success){
						fetchWorkOrders(equipment);
					}else{
						if(saved.Errors.ContainsKey("WoDispatchFailed")){
							UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("DispatchFailed"));
						}else if(saved.Errors.ContainsKey("GenerateRealWorkOrderFailed")){
							UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("Application_Error_Contact_Support"));
						}else {
							UiHelper.NotifyError (this,AppGlobal.Resources.GetString ("Application_Error_Contact_Support"));
						}
						fetchWorkOrders(equipment);
					}
				},true);
		}

		/// <summary>
		/// Shown to users without IsAvailablePM. OK only closes the dialog.
		/// </summary>
		private void showInedequatePermissionPopUp () {
			RunOnUiThread(() =>
			{
				if (alert != null)
					alert.Dismiss();
				alert = new AlertDialog.Builder(this)
					.SetMessage(AppGlobal.Resources.GetString("no_permission_view_wo_detail"))
					.SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b) => { })
                    .SetCancelable(false)
                    .Create();

				alert.Show();
			});
		}

		/// <summary>
		/// Each option callback passes equipment.ID as an int extra under the target screen's key.
		/// </summary>
		public void OnWoHistoryOptionSelected () {
			Intent intent = new Intent(this, typeof(EquipmentWoHistoryActivity));
			intent.PutExtra(EquipmentWoHistoryActivity.INTENT_KEY_EQUIP_ID_FOR_HISTORY, equipment.ID);
			StartActivity(intent);
		}
		public void OnAttachmentOptionSelected () {
			Intent intent = new Intent(this, typeof(EquipmentAttachmentsActivity));
			intent.PutExtra(EquipmentAttachmentsActivity.INTENT_KEY_EQUIP_ID, equipment.ID);
			StartActivity(intent);

		}
		public void OnGaugeReadingOptionSelected () {
			Intent intent = new Intent(this, typeof(EquipmentGaugeReadingActivity));
			intent.PutExtra(EquipmentGaugeReadingActivity.INTENT_KEY_EQUIP_ID_FOR_GAUGE_READING, equipment.ID);
			StartActivity(intent);
		}

        private void ShowWODetail(int woId)
        {
            Intent intent = null;

            // The id and the Detail type are stored in GlobalHelper as well as in the "woId"
            // extra. SetFlags replaces any flags already on the intent with ClearTop.
            GlobalHelper.WOId = woId;
            GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Detail);

            intent = new Intent(this, typeof(PMDetail));
            intent.PutExtra("woId", woId);
			intent.PutExtra(INTENT_KEY_INVOKED_FROM_EQUIPMENT_DETAIL, true);
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);

        }
    }
}
