/*
 * Base screen for one work order. It loads the record, keeps its submenu in step with the record,
 * and reloads when incoming sync events touch it. OnCreate reads the work order ID from the
 * intent. Each resume makes a new cancellation source, starts a bind and subscribes to sync
 * events. Each pause unsubscribes and cancels and disposes that source. The isBinding flag is set
 * when a load starts and cleared at the end of BindWorkOrder. While it is set, both new loads and
 * sync reactions are skipped. Submenu clicks either replace this screen with another section for
 * the same work order or start an action screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Core;
using static Mellatra.Core.Extensions;
using Mellatra.Core.ViewModels.Tr;
using Mellatra.Core.ViewModels.Tr.Service;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Droid.Views;
using static Mellatra.Core.Data;
using Cirrious.CrossCore;
using AS.Google.Analytics.Droid;
using Message = Mellatra.Employees.Api.Models.Message;

namespace Mellatra.Android.Activities.TR
{
	public abstract class AbstractTrWoActivity:ScreenMenu
	{
		protected IMvxAndroidViewModelRequestTranslator androidViewModelRequestTranslator;

		CancellationTokenSource cancelSource;
		WoViewHolder viewHolder;
		global::Android.Views.View mainDetailView;
		protected int WorkOrderID { get; private set; }
		protected WorkOrderTr WorkOrder { get; private set; }

		protected IMvxAndroidViewModelRequestTranslator AndroidViewModelRequestTranslator
		{
			get
			{
				// Resolved from the MvvmCross container on first use and cached for later
				// navigation calls.
				androidViewModelRequestTranslator = androidViewModelRequestTranslator ?? Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>();
				return androidViewModelRequestTranslator;
			}
		}

		protected CancellationToken CancelToken { get { return cancelSource.Token; } }

		private bool isBinding;

		protected override void OnCreate( Bundle bundle )
		{
			base.OnCreate(bundle);

			SetHeaderBackgroundColor(Resource.Color.txt_em_color3);

			// With no extra the ID is 0, and the later lookup runs with that value.
			WorkOrderID = Intent.GetIntExtra( "WorkOrderID" , 0 );

			mainDetailView = FindViewById( Resource.Id.view_wo );
			viewHolder = new WoViewHolder( mainDetailView );

			setBackButton();
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Made before DataBind because the load reads this source's token.
			cancelSource = new CancellationTokenSource();

			DataBind();

			AppGlobal.DataSync += OnIncomingDataSync;
		}

		protected override void OnPause()
		{
			base.OnPause();

			AppGlobal.DataSync -= OnIncomingDataSync;
			// Cancelling stops any load still running for this screen. The next resume starts over
			// with a new source.
			cancelSource.Cancel();
			cancelSource.Dispose();
		}

		public override void OnBackPressed()
		{
			Finish();
			base.OnBackPressed();
		}

		public override void OnSubmenuClick( object sender , EventArgs e )
		{
			// The switch routes section items to views. Every other id, such as the action items,
			// is cast to a WoHistoryEvent and opened as an action screen. Close (16) is routed
			// explicitly.
			int id = ((MenuItem)sender).id;

			switch ( id )
			{
			case 302:
				LoadHistoryView();
				break;
			case 304:
				LoadAttachmentView();
				break;
			case 303:
				LoadMesssageView();
				break;
			case 301:
				LoadAdditionalDetailView();
				break;
			case 316:
				LoadAttachNewView();
				break;
			case 305:
					LoadServicesView();
					break;
			case 16:
					LoadCloseWorkorderView();
					break;
			default:
				Finish();
				WoDetailActionActivity.StartActivity(this , (WoHistoryEvent)id , WorkOrderID);
				break;
			}
		}

		private void OnIncomingDataSync( object sender , DataSyncEventArgs e )
		{
			// Outgoing syncs and syncs that arrive during a load are ignored. The finished load
			// already reflects the latest data.
			if ( isBinding || e.Direction != DataSyncDirection.Incoming )
				return;

			bool shouldDataBind = false;
			if ( e.ObjectType == typeof( WorkOrderTr ) )
			{
				// A deleted work order cannot be shown, so the user is told and the screen closes
				// once they confirm. The alert is posted to the UI thread.
				if ( IsThisWoBeingRemoved( e ) )
					RunOnUiThread( () =>
					{
						UiHelper.Ok( this , AppGlobal.Resources.GetString( "WORK_ORDER_REMOVED_MSG" ) , Finish );
					} );
				else
					shouldDataBind = IsThisWoSync( e );
			}
			else if ( e.ObjectType == typeof( FileAttachment ) )
			{
				shouldDataBind = IsThisWoAttachmentSync( e );
			}
			else if ( e.ObjectType == typeof( WoHistory ) )
			{
				shouldDataBind = IsThisWoHistorySync( e );
			}
			else if ( e.ObjectType == typeof( Message ) )
			{
				shouldDataBind = IsThisWoMessageSync( e );
			}

			if ( shouldDataBind )
			{
				DataBind();
			}
		}
		private bool IsThisWoBeingRemoved( DataSyncEventArgs e )
		{
			return e.Deletes > 0 && e.DeletedIds.Any( x => x == WorkOrderID );
		}
		private bool IsThisWoSync( DataSyncEventArgs e )
		{

			// With no updates, a work-order event can only matter through the removal check above.
			if ( e.Updates == 0 )
				return false;

			return e.ObjectsUpdated.Cast<WorkOrderTr>().Any( x => x.ID == WorkOrderID );
		}

		private bool IsThisWoAttachmentSync( DataSyncEventArgs e )
		{
			// Deletes carry only IDs, not the attachment's work order, so any attachment delete
			// triggers a reload.
			if ( e.Deletes > 0 )
				return true;

			return 
				e.ObjectsUpdated.Cast<FileAttachment>().Any( x => x.WorkOrderID == WorkOrderID ) ||
				e.ObjectsCreated.Cast<FileAttachment>().Any( x => x.WorkOrderID == WorkOrderID );
		}

		private bool IsThisWoHistorySync( DataSyncEventArgs e )
		{
			return
				e.ObjectsUpdated.Cast<WoHistory>().Any( x => x.WorkOrderID == WorkOrderID ) ||
				e.ObjectsCreated.Cast<WoHistory>().Any( x => x.WorkOrderID == WorkOrderID );
		}

		private bool IsThisWoMessageSync( DataSyncEventArgs e )
		{
			// A message counts if it belongs to this work order or to its request. This reads
			// WorkOrder, which is set by the first completed bind.
			return e.ObjectsUpdated.Cast<Message>().Any( x => x.WorkOrderID == WorkOrderID || x.RequestID == WorkOrder.RequestID ) ||
					e.ObjectsCreated.Cast<Message>().Any( x => x.WorkOrderID == WorkOrderID || x.RequestID == WorkOrder.RequestID );
		}

		private void BindWorkOrderInternal( WorkOrderTr wo )
		{
			// A missing record gets a message chosen by connection state, and the screen goes back
			// when dismissed. BindWorkOrder is skipped here, so isBinding stays set.
			if ( wo == null )
			{
				var message = AppGlobal.IsOnline() ? AppGlobal.Resources.GetString("online_work_order_message"):AppGlobal.Resources.GetString("offline_work_order_message");
				UiHelper.Ok( this , message , () =>
				{
					OnBackPressed();
				} );
				return;
			}

			BindWorkOrder( wo );
		}

		protected virtual void LoadAttachNewView()
		{
			// The attach screen is stacked on top rather than replacing this one, so this screen
			// is not finished.
			var intent = new global::Android.Content.Intent(this, typeof(AttachImage));
			intent.PutExtra( "WorkOrderID" , this.WorkOrderID );
			StartActivity(intent);
           GoogleAnalyticsTracker.GetInstance ("YOUR_GA_TRACKING_ID", 10).TrackEvent("TR Event", "New Attachment", AppGlobal.IsOnline());
		}
		protected virtual void LoadHistoryView()
		{

			// Each section switch finishes this screen first. The new section replaces it instead
			// of piling up on the back stack.
			Finish();
			StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailHistoryActivity>( this , this.WorkOrderID ));
		}
		protected virtual void LoadMesssageView()
		{

			Finish();
			StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailMessageActivity>( this , this.WorkOrderID ));
		}
		protected virtual void LoadAttachmentView()
		{
			Finish();
			StartActivity(WoDetailActivity.CreateWoDetailIntent<WoDetailAttachmentActivity>( this , this.WorkOrderID ));
		}

		protected virtual void LoadAdditionalDetailView()
		{
			Finish();
			StartActivity( WoDetailActivity.CreateWoDetailIntent<WoDetailActivity>( this , WorkOrderID ) );
		}
		protected virtual void LoadServicesView()
		{
			Finish();
			// The view model receives the work order ID as the string parameter "woId", and the
			// translator turns the request into an intent.
			var pms = new Dictionary<string , string>();
			pms.Add( "woId" , WorkOrderID.ToString() );
			var request = Cirrious.MvvmCross.ViewModels.MvxViewModelRequest.GetDefaultRequest( typeof( WorkOrderServiceListViewModel ) );
			request.ParameterValues = pms;
			var intent = AndroidViewModelRequestTranslator.GetIntentFor( request );
			StartActivity(intent);
		}

		protected virtual void LoadCloseWorkorderView()
		{
			Finish();
			var pms = new Dictionary<string,string>();
			pms.Add( "woId", WorkOrderID.ToString());
			var request =  Cirrious.MvvmCross.ViewModels.MvxViewModelRequest.GetDefaultRequest( typeof( Mellatra.Core.ViewModels.Tr.Actions.CloseWorkOrderViewModel ) );
			request.ParameterValues = pms;
			var intent = AndroidViewModelRequestTranslator.GetIntentFor( request );
			StartActivity( intent );
		}
		protected override List<MenuItem> LoadMenuContent()
		{
			// Items without an id are section headers (INFORMATION, ACTIONS). The ids of the other
			// items are the values used by OnSubmenuClick and by the toggles in BindWorkOrder.
			return new List<MenuItem>( new MenuItem[]
			{
				new MenuItem(){ imageId = 0 , textId = 300 , text = AppGlobal.Resources.GetString("INFORMATION").ToUpper() } ,
				new MenuItem(){ id = 301 , textId = 301 , imageId = Resource.Drawable.ic_menu_search , text = AppGlobal.Resources.GetString("Details") } ,
				new MenuItem(){ id = 302 , textId = 302 , imageId = Resource.Drawable.ic_menu_flag , text = AppGlobal.Resources.GetString("History") } ,
				new MenuItem(){ id = 303 , textId = 303 , imageId = Resource.Drawable.ic_menu_sendmessages, text = AppGlobal.Resources.GetString("Messages") },     
				new MenuItem(){ id = 304 , textId = 304 , imageId = Resource.Drawable.ic_menu_attach , text = AppGlobal.Resources.GetString("Attachments") },
				new MenuItem(){ id = 305 , textId = 305 , imageId = Resource.Drawable.ic_menu_roundtick , text = AppGlobal.Resources.GetString("Services") },
				new MenuItem(){ textId = 306 , text = AppGlobal.Resources.GetString("Actions").ToUpper() } ,
				new MenuItem(){ id = 110 , textId = 307 , imageId = Resource.Drawable.ic_menu_save , text = AppGlobal.Resources.GetString("Accept") },
				new MenuItem(){ id = 112 , textId = 308 , imageId = Resource.Drawable.ic_menu_close , text = AppGlobal.Resources.GetString("Reject") },
				new MenuItem(){ id = 114 , textId = 309 , imageId = Resource.Drawable.ic_menu_start , text = AppGlobal.Resources.GetString("Travel") },
				new MenuItem(){ id = 116 , textId = 310 , imageId = Resource.Drawable.ic_menu_rightarrow , text = AppGlobal.Resources.GetString("Start") },
				new MenuItem(){ id = 10 , textId = 311 , imageId = Resource.Drawable.ic_menu_hourglass , text = AppGlobal.Resources.GetString("Delay") },
				new MenuItem(){ id = 102 , textId = 312 , imageId = Resource.Drawable.ic_menu_person , text = AppGlobal.Resources.GetString("AssignDispatch") } ,
				new MenuItem(){ id = 136 , textId = 313 , imageId = Resource.Drawable.ic_menu_start , text = AppGlobal.Resources.GetString("TimeTaken") },
				new MenuItem(){ id = 14 , textId = 314 , imageId = Resource.Drawable.ic_menu_room , text = AppGlobal.Resources.GetString("Complete") } ,
				new MenuItem(){ id = 16 , textId = 315 , imageId = Resource.Drawable.ic_menu_privacy , text = AppGlobal.Resources.GetString("Close") } ,
				new MenuItem(){ id = 316 , textId = 316 , imageId = Resource.Drawable.ic_menu_attach , isStick = false , text = AppGlobal.Resources.GetString("AttachFiles") }

			} );
		}

		protected virtual void DataBind()
		{
			// Guards against overlapping loads. A second call while one is in flight does nothing.
			if ( isBinding )
				return;

			isBinding = true;

			UiHelper.DataBindAsync( this , TrWorkOrders.GetByID( WorkOrderID , cancelSource.Token ) , BindWorkOrderInternal );
		}

		protected virtual void BindWorkOrder( WorkOrderTr wo )
		{
			this.WorkOrder = wo;
			viewHolder.SetContextData( wo );

			mainDetailView.Clickable = false;

			// Services are shown only when the property allows them on mobile and the user has at
			// least read access.
			var showServices = WorkOrder.PropertyShowServicesOnMobile && AppGlobal.User.ShowServices >= FeatureAccessLevel.Read;

			subMenu.ToggleMenuItem( 305, showServices);

			// Each action item's visibility follows what the work order's current state allows.
			var woActions = wo.GetWoActions();
			subMenu.ToggleMenuItem( 110 , woActions.CanAccept , true );
			subMenu.ToggleMenuItem( 112 , woActions.CanReject , true );
			subMenu.ToggleMenuItem( 114 , woActions.CanTravel , true );
			subMenu.ToggleMenuItem( 116 , woActions.CanStartWork , true );
			subMenu.ToggleMenuItem( 10 , woActions.CanDelay , true );
			subMenu.ToggleMenuItem( 102 , woActions.CanAssign , true );
			subMenu.ToggleMenuItem( 136 , woActions.CanAddTimeTaken , true );
			subMenu.ToggleMenuItem( 14 , woActions.CanComplete , true );
			subMenu.ToggleMenuItem( 16 , woActions.CanClose , true );

			subMenu.UpdateCount( 302 , wo.HistoryCount );
			subMenu.UpdateCount( 303 , wo.MessageCount );
			subMenu.UpdateCount( 304 , wo.AttachmentCount );

			UpdateServiceCount( wo.ServiceCount );

			// Cleared last so sync events that arrived during the bind were skipped rather than
			// starting a second load.
			isBinding = false;
		}

		protected void UpdateServiceCount( int count )
		{
			// Offline, the services count is left as it was rather than updated.
			if ( !AppGlobal.IsOnline() )
				return;

			subMenu.UpdateCount( 305 , count );
		}
	}
}
