/*
 * Base activity for the PM work order screens: it reads the work order id from the "woId" extra,
 * builds the shared side menu and opens the screen matching a tapped menu entry. While resumed it
 * listens to AppGlobal.DataSync, refreshes menu counts and visibility from the reloaded work
 * order, and alerts and exits when a pull deletes this order. Subclasses set type before OnCreate,
 * so navigation can skip the current screen and back presses can pick a target. Every screen
 * opened from here gets the same "woId" and the ClearTop flag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Mellatra.Core;
using Mellatra.Android.Activities.AssetTag;
using Mellatra.Android.Activities.PM;
using Mellatra.Employees.Api.Models;
using System.Linq;

namespace Mellatra.Android
{
    public class PMMenu : ScreenMenu
    {
        /// <summary>
        /// Set by each subclass to identify the current screen; it drives the Load* skips,
        /// OnBackPressed and the reload choices in OnDataSync.
        /// </summary>
        protected MenuType type;
		/// <summary>
		/// Separate from the pm fields in subclasses; filled by BindWorkOrder and read by LoadTasks
		/// and the attachment checks, so it is null until the first load finishes.
		/// </summary>
		private WorkOrderPm pm;

        public static int PropertyID { get; set; }
        protected int WorkOrderID;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // 0 when the extra is missing.
            WorkOrderID = Intent.GetIntExtra("woId", 0);
        }

        /// <summary>
        /// Counts are refreshed on every sync, whatever object type changed.
        /// </summary>
        protected void OnDataSync(object sender, DataSyncEventArgs e)
        {
            UpdatePMCounts();

            if (e.Direction == DataSyncDirection.Pull && e.ObjectType == typeof(WorkOrderPm)
                && e.Deletes > 0 && e.DeletedIds.Any(x => x == this.WorkOrderID))
            {
                // Posted to the UI thread; after the user confirms, DecideExitToWhichList leaves
                // the screen of the deleted order.
                RunOnUiThread(() => UiHelper.Ok(this, AppGlobal.Resources.GetString("work_order_not_available_alert"), DecideExitToWhichList));
            }

            // The history screen reloads after every sync; the attachments screen only when one of
            // the checks below matches.
            if (this.type == MenuType.History)
            {
                ReloadHistoryList();
            }

            if (FileAttachmentNeedsUpdate(e) || EquipmentAttachmentNeedsUpdate(e))
            {
                if (this.type == MenuType.Attachments)
                {
                    ReloadAttachmentList();
                }
            }
        }
		
		private void UpdatePMCounts()
		{
            UiHelper.DataBindAsync(this, Data.PmWorkOrders.GetByID(WorkOrderID, new System.Threading.CancellationToken()),
                x => BindWorkOrder(x));
		}
	
		/// <summary>
		/// Subscribing here and unsubscribing in OnPause keeps the sync handler active only while
		/// the screen is resumed.
		/// </summary>
		protected override void OnResume()
        {
            base.OnResume();
            AppGlobal.DataSync += OnDataSync;
			UpdatePMCounts();
        }

        protected override void OnPause()
        {
            base.OnPause();
            AppGlobal.DataSync -= OnDataSync;
        }
		
		/// <summary>
		/// Any equipment attachment delete forces a reload because the event gives no equipment for
		/// removed rows. Otherwise it needs pm and a created or updated attachment on this order's
		/// equipment.
		/// </summary>
		private bool EquipmentAttachmentNeedsUpdate(DataSyncEventArgs e)
        {
            if (e.ObjectType != typeof(EquipmentAttachment)) return false;
            if (e.Deletes > 0) return true;
            if (this.pm == null) return false;
            return e.ObjectsUpdated.Cast<EquipmentAttachment>().Any(x => x.EquipmentID == this.pm.EquipmentID)
                || e.ObjectsCreated.Cast<EquipmentAttachment>().Any(x => x.EquipmentID == this.pm.EquipmentID);
        }

        /// <summary>
        /// Same rule as the equipment check, matched on the work order id instead.
        /// </summary>
        private bool FileAttachmentNeedsUpdate(DataSyncEventArgs e)
        {
            if (e.ObjectType != typeof(FileAttachment)) return false;
            if (e.Deletes > 0) return true;
            if (pm == null) return false;
            return e.ObjectsUpdated.Cast<FileAttachment>().Any(x => x.WorkOrderID == pm.ID)
                || e.ObjectsCreated.Cast<FileAttachment>().Any(x => x.WorkOrderID == pm.ID);
        }

        protected void LoadDetail()
        {
            if (this.type != MenuType.Detail)
            {
				// PMDetail serves several views; the shared PmDetailType picks which one it shows.
				GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Detail);
                Intent i = new Intent(this, typeof(PMDetail));
                i.PutExtra("woId", WorkOrderID);
                i.SetFlags(ActivityFlags.ClearTop);
                this.StartActivity(i);
            }
        }

        protected void LoadComplete()
        {
            if (this.type != MenuType.Complete)
            {
				GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Complete);
                Intent i = new Intent(this, typeof(PMDetail));
                i.PutExtra("woId", WorkOrderID);
                i.SetFlags(ActivityFlags.ClearTop);
                this.StartActivity(i);
            }
        }
		
		protected void LoadGauges() 
		{
			if (this.type != MenuType.Gauges)
			{
				Intent i = new Intent(this, typeof(PMGauges));
				i.PutExtra("woId", WorkOrderID);
				i.SetFlags(ActivityFlags.ClearTop);
				this.StartActivity(i);
			}
		}
		protected void LoadItems() 
		{
			if (this.type != MenuType.Items)
			{
				Intent i = new Intent(this, typeof(PMItems));
				i.PutExtra("woId", WorkOrderID);
				i.SetFlags(ActivityFlags.ClearTop);
				this.StartActivity(i);
			}
		}
		
		protected void LoadTasks() 
		{
			if (this.type != MenuType.Tasks)
			{
				Intent i;
				// With exactly one task the task detail opens directly, with TimeTaken 0; with
				// more tasks, or before pm loads, the task list opens.
				if (pm != null && pm.TaskCount == 1)
				{
					i = new Intent(this, typeof(PMTaskDetail));
					i.PutExtra("TimeTaken", 0);
					i.PutExtra("TaskID", pm.FirstTaskId);
				}
				else
				{
					i = new Intent(this, typeof(PMTaskList));
				}
				i.PutExtra("woId", WorkOrderID);
				i.SetFlags(ActivityFlags.ClearTop);
				this.StartActivity(i);
			}
		}
		
		protected void LoadAttachment()
        {
            if (this.type != MenuType.Attachments)
            {
				GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Attachment);
                Intent i = new Intent(this, typeof(PMAttachments));
                i.SetFlags(ActivityFlags.ClearTop);
                i.PutExtra("woId", WorkOrderID);
                this.StartActivity(i);
            }
        }

		protected void LoadHistoryView()
		{
			if (this.type != MenuType.History)
			{
				GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.History);
				Intent i = new Intent(this, typeof(PMHistory));
				i.SetFlags(ActivityFlags.ClearTop);
				i.PutExtra("woId", WorkOrderID);
				this.StartActivity(i);
			}
		}

		/// <summary>
		/// Unlike the other Load methods, this has no current-screen check and always starts
		/// PMActions, passing the action type.
		/// </summary>
		protected void LoadActions(int actionType)
		{
			GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Action);
			Intent i = new Intent(this, typeof(PMActions));
			i.SetFlags(ActivityFlags.ClearTop);
			i.PutExtra("woId", WorkOrderID);
			i.PutExtra(PMActions.EXTRA_ACTION_TYPE, actionType);
			this.StartActivity(i);
		}

        public override void OnSubmenuClick(object sender, EventArgs e)
        {
            System.Console.WriteLine("Submenu Click");
            MenuItem item = (MenuItem)sender;
            // Dispatch uses textId. Header entries (1, 5, 9) have no case and do nothing. Action
            // entries pass their id, so Accept (textId 10) sends 110 as the action type.
            switch(item.textId) 
            {
                case 6:
                    LoadTasks();
                break;
                case 7:
                    LoadGauges();
                break;
                case 2:
                    LoadDetail();
                break;
                case 8:
                    LoadItems();
                break;
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                    LoadActions(item.id);
                    break;
                case 3:
                    LoadHistoryView();
                    break;
                case 4:
                    LoadAttachment();
                break;
            }
        }
		
		
        /// <summary>
        /// Entries without an image are section headers. Ids 110, 112, 160, 102 and 14 are the ones
        /// BindWorkOrder shows or hides, and ids 6, 7, 8, 3 and 4 receive counts.
        /// </summary>
        protected override List<MenuItem> LoadMenuContent()
        {
            return new List<MenuItem>()
            {
                new MenuItem() { imageId = 0, textId = 1, text = AppGlobal.Resources.GetString("INFORMATION").ToUpper() },
                new MenuItem() { id = 2, textId = 2, imageId=Resource.Drawable.detail50, text = AppGlobal.Resources.GetString("Details") },
                new MenuItem() { id = 3, textId = 3, imageId=Resource.Drawable.history, text = AppGlobal.Resources.GetString("History") },
                new MenuItem() { id = 4, textId = 4, imageId=Resource.Drawable.attachments, text = AppGlobal.Resources.GetString("Attachments")},
                new MenuItem() { textId = 5, text = AppGlobal.Resources.GetString("to_do").ToUpper() },
                new MenuItem() { id = 6, textId = 6, imageId=Resource.Drawable.tasks, text = AppGlobal.Resources.GetString("Tasks") },
                new MenuItem() { id = 7, textId = 7, imageId=Resource.Drawable.gauges, text = AppGlobal.Resources.GetString("Gauges") },
                new MenuItem() { id = 8, textId = 8, imageId=Resource.Drawable.items, text = AppGlobal.Resources.GetString("Items") },
                new MenuItem() { textId = 9, text = AppGlobal.Resources.GetString("Actions").ToUpper() },
                new MenuItem() { id = 110, textId = 10, imageId=Resource.Drawable.accept, text = AppGlobal.Resources.GetString("Accept") },
                new MenuItem() { id = 112, textId = 11, imageId=Resource.Drawable.reject, text = AppGlobal.Resources.GetString("Reject") },
                new MenuItem() { id = 160, textId = 14, imageId=Resource.Drawable.notes, text = AppGlobal.Resources.GetString("Notes") },
                new MenuItem() { id = 102, textId = 12, imageId=Resource.Drawable.assign_dispatch, text = AppGlobal.Resources.GetString("AssignDispatch") },
                new MenuItem() { id = 14, textId = 13, imageId=Resource.Drawable.complete, text = AppGlobal.Resources.GetString("Complete") }
            };
        }
        
        public override void OnBackPressed()
        {
			GlobalHelper.HideKeyboard(this);
            // When CanClose returns true nothing else happens here.
            if(CanClose()) { return; }
            
            // Detail, Attachments and History finish; every other PM screen goes back to the
            // detail screen.
            if (type == MenuType.Detail || (this.type == MenuType.Attachments) || (this.type == MenuType.History))
            {
                Finish();
            }
            else
            {
                ExitToDetail();
            }
        }

        protected virtual void ExitToList()
        {
			Intent i = new Intent(this, typeof(TRListing));
			UiHelper.PutExtraEnum(i, "WoListType", WoListType.RouteList);
            i.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(i);
        }

        protected virtual void ExitToDetail()
        {
			GlobalHelper.PmDetailType = Convert.ToInt32(PMDetailType.Detail);			
			// type is set to Detail before PMDetail starts, so a later back press on this instance
			// finishes instead of reopening detail.
			type = MenuType.Detail;
            Intent i = new Intent(this, typeof(PMDetail));
            i.PutExtra("woId", WorkOrderID);
            i.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(i);
        }

        protected virtual void ExitToEquipmentList() 
        {
            Intent i = new Intent(this, typeof(EquipmentDetailActivity));
            i.PutExtra("woId", WorkOrderID);
            i.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(i);
        }

        protected virtual void DecideExitToWhichList() {
            if (GlobalHelper.InvokedFromEquipmentDetail) ExitToEquipmentList();
            else ExitToList();
        }

        public async void ForceSyncPush()
        {
            AppGlobal.DataSyncService.ForcePush();
        }

        protected virtual void ReloadAttachmentList() {}
        protected virtual void ReloadHistoryList() {}
        
		/// <summary>
		/// A null order means it could not be loaded, so the user is alerted and sent back to a
		/// list.
		/// </summary>
		protected virtual void BindWorkOrder(WorkOrderPm wo)
		{
            if (wo == null)
            {
                UiHelper.Ok(this, AppGlobal.Resources.GetString("work_order_not_available_alert"), DecideExitToWhichList);
                return;
            }
            this.pm = wo;
            subMenu.ToggleMenuItem(160, true);
            // Pool-assigned orders show Accept and Reject and hide Assign/Dispatch and Complete;
            // orders not in a pool get the reverse. Notes is always shown.
            subMenu.ToggleMenuItem(110, pm.IsAssignedToPool);
            subMenu.ToggleMenuItem(112, pm.IsAssignedToPool);
            subMenu.ToggleMenuItem(102, !pm.IsAssignedToPool);
            subMenu.ToggleMenuItem(14, !pm.IsAssignedToPool);
            subMenu.UpdateCount(6, pm.TaskCount);
            subMenu.UpdateCount(7, pm.GaugeReadingCount);
            subMenu.UpdateCount(8, pm.ScheduledItemCount);
            subMenu.UpdateCount(3, pm.HistoryCount);
            // The attachment badge adds both kinds; 2 file and 3 equipment attachments show 5.
            subMenu.UpdateCount(4, pm.AttachmentCount + pm.EquipmentAttachmentCount);
        }
    }
}
