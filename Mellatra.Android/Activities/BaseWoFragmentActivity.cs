/*
 * Abstract base for work-order fragment activities. Once the view model is set, it builds a
 * title-less layout, a title bar and a right-side sliding menu. While resumed, it listens on the
 * MvvmCross messenger for exit, menu-selection and work-order messages, and for network status
 * changes. A work-order message stores the order in WorkOrder and asks the subclass to load its
 * menu. Most menu selections then finish this activity and open another screen for WorkOrder.ID,
 * so WorkOrder must be set before a selection arrives. The view model hears of resume, pause and
 * destroy through IVisibilityViewModel.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.TR;
using Mellatra.Android.Activities.TR.Service;
using Mellatra.Core.Message;
using Mellatra.Core.Models;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Tr.Actions;
using Mellatra.Core.ViewModels.Tr.Service;
using Mellatra.Employees.Api.Models;
using LegacyBar.Library.BarActions;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Droid.Fragging;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using SlidingMenuSharp;

namespace Mellatra.Android.Activities
{
	public abstract partial class BaseWoFragmentActivity : MvxFragmentActivity
	{
		/// <summary>
		/// Title bar that is recoloured on network changes and holds menuAction while a menu is
		/// loaded.
		/// </summary>
		protected LegacyBar.Library.Bar.LegacyBar actionBar;
		/// <summary>
		/// Right-side sliding menu created in SetupRightMenu; its IsSlidingEnabled flag decides
		/// whether OnMenuPressed does anything.
		/// </summary>
		protected SlidingMenu rightMenu;
		protected ActionLegacyBarAction menuAction;
		/// <summary>
		/// Backing field for the Messenger property, which fills it on first use, so read it
		/// through that property.
		/// </summary>
		private IMvxMessenger messenger;

		protected MvxSubscriptionToken exitToken;
		protected MvxSubscriptionToken menuSelectionToken;
		protected MvxSubscriptionToken woToken;
		protected IMvxAndroidViewModelRequestTranslator androidViewModelRequestTranslator;

		protected abstract int TitleBarColor { get; }

		protected abstract string Title { get; }

		protected abstract int LayoutResourceID { get; }

		/// <summary>
		/// Called from OnWorkOrderSet after WorkOrder has been assigned, so an implementation can
		/// read it.
		/// </summary>
		protected abstract void LoadActivitySlidingMenu();

		protected WorkOrderTr WorkOrder { get; set; }

		protected IMvxMessenger Messenger {

			get {
				// Resolved from the Mvx container on first access and cached, so every later call
				// reuses the same messenger instance.
				messenger = messenger ?? Mvx.Resolve<IMvxMessenger> ();
				return messenger;
			}
		}

		protected IMvxAndroidViewModelRequestTranslator AndroidViewModelRequestTranslator {
			get {
				androidViewModelRequestTranslator = androidViewModelRequestTranslator ?? Mvx.Resolve<IMvxAndroidViewModelRequestTranslator> ();
				return androidViewModelRequestTranslator;
			}
		}

		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();
			// Window features must be requested before any content is added, so this call has to
			// come before SetContentView.
			RequestWindowFeature (WindowFeatures.NoTitle);
			SetContentView (LayoutResourceID);

			SetupTitleBar ();
			SetupRightMenu ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			// These subscriptions are made on each resume and released in OnPause, so handlers
			// only run while the activity is in the foreground, and they run on the UI thread.
			exitToken = Messenger.SubscribeOnMainThread<ExitMessage> (OnExit);
			menuSelectionToken = Messenger.SubscribeOnMainThread<WoActionMessage> (OnMenuAction);

			// The null check prevents a second WoMessage subscription; OnPause clears the token,
			// so each resume subscribes again.
			if (woToken == null)
				woToken = Messenger.SubscribeOnMainThread<WoMessage> (OnWorkOrderSet);

			//network
			NetworkConnectionStatusUpdate.NetworkStatusChanged += OnNetworkStatusChanged;
			((IVisibilityViewModel)ViewModel).IsResumed ();
		}

		protected override void OnPause ()
		{
			// Each token is unsubscribed and set to null, so a later pause skips tokens that are
			// already released.
			if (exitToken != null) {
				Messenger.Unsubscribe<ExitMessage> (exitToken);
				exitToken = null;
			}

			if (menuSelectionToken != null) {
				Messenger.Unsubscribe<WoActionMessage> (menuSelectionToken);
				menuSelectionToken = null;
			}

			if (woToken != null) {
				Messenger.Unsubscribe<WoMessage> (woToken);
				woToken = null;
			}

			//Network activity
			NetworkConnectionStatusUpdate.NetworkStatusChanged -= OnNetworkStatusChanged;	
			((IVisibilityViewModel)ViewModel).IsPaused ();

			base.OnPause ();
		}

		protected override void OnDestroy ()
		{
			((IVisibilityViewModel)ViewModel).IsDestroyed ();
			base.OnDestroy ();
		}

		#region Network Activity
		/// <summary>
		/// When connected, the bar uses the normal background colour; when disconnected, it uses
		/// the warning colour. Invalidate makes the bar redraw with the new colour.
		/// </summary>
		private void OnNetworkStatusChanged (object sender, NetworkStatusChangedEventArgs args)
		{
			actionBar.BackgroundColorRaw = args.isConnect 
				? Resource.Color.myactionbar_background
				: Resource.Color.HeaderBkgWarning;

			actionBar.Invalidate ();
		}
		#endregion

		#region Sliding Menu
		protected virtual void SetupRightMenu ()
		{
			rightMenu = new SlidingMenu (this) {
				Mode = MenuMode.Right,
				TouchModeAbove = TouchMode.Fullscreen,
				BehindOffset = 125,
				ShadowWidth = 15,
				ShadowDrawableRes = Resource.Drawable.Sliding_Menu_Shadow
			};

			// The menu slides the activity's content area aside; SetMenu supplies the layout shown
			// behind it.
			rightMenu.AttachToActivity (this, SlideStyle.Content);

			rightMenu.SetMenu (Resource.Layout.MenuBottomInFragmentActivity);
		}

		/// <summary>
		/// Clears the bar's actions first. A null menu disables sliding and leaves no menu button.
		/// Otherwise it builds the fragment for the menu view model, binds it, swaps it into
		/// menu_frame, enables sliding and adds the menu action back.
		/// </summary>
		protected virtual void LoadSlidingMenu(IMenuViewModel menu)
		{
			actionBar.RemoveAllActions ();

			//if there is no menu
			if (menu == null) {
				rightMenu.IsSlidingEnabled = false;
				actionBar.RemoveAction (menuAction);
				return;
			}

			//Load menu 
			var fragment = GetMenuTypeFromViewModel (menu.MenuView);
			fragment.ViewModel = menu.MenuView;

			UiHelper.ReplaceFragment (SupportFragmentManager, Resource.Id.menu_frame, fragment, false);

			//Don't forget to enable sliding
			rightMenu.IsSlidingEnabled = true;

			actionBar.AddAction (menuAction);
		}

		/// <summary>
		/// Matches on the view model's type name as a string: only WoMenuViewModel yields a
		/// fragment, and any other type returns null.
		/// </summary>
		private MvxFragment GetMenuTypeFromViewModel(IMvxViewModel menuViewModel)
		{
			if (menuViewModel.GetType ().Name == "WoMenuViewModel")
				return (MvxFragment)Activator.CreateInstance (typeof (WoMenuFragment));

			return null;
		}
		#endregion		

		#region Messages
		/// <summary>
		/// Closes this activity and opens Home.
		/// </summary>
		protected virtual void OnExit (ExitMessage msg)
		{
			Finish ();
			StartActivity (typeof(Home));
		}

		/// <summary>
		/// Does nothing while sliding is disabled; otherwise it hides the menu if it is showing, or
		/// shows it animated.
		/// </summary>
		protected virtual void OnMenuPressed ()
		{
			if (rightMenu.IsSlidingEnabled) {
				if (rightMenu.IsMenuShowing) {
					UiHelper.Hide (rightMenu);
				} else {
					rightMenu.ShowMenu (true);	
				}					
			}
		}

		protected virtual void OnWorkOrderSet (WoMessage woMessage)
		{
			WorkOrder = woMessage.WorkOrder;
			LoadActivitySlidingMenu ();
		}

		/// <summary>
		/// Any selection not listed here falls through to GoToAction, which uses the history event
		/// carried in the message.
		/// </summary>
		protected virtual void OnMenuAction (WoActionMessage msg)
		{
			if (msg.Selection == WoMenuSelection.Details) {
				GoToDetails ();
			} else if (msg.Selection == WoMenuSelection.Attachment) {
				GoToAttachment ();				
			} else if (msg.Selection == WoMenuSelection.History) {
				GoToHistory ();
			} else if (msg.Selection == WoMenuSelection.Message) {
				GoToMessage ();
			} else if (msg.Selection == WoMenuSelection.WoService) {
				GoToService ();
			} else if (msg.Selection == WoMenuSelection.CloseAction) {
				GoToCloseAction ();
			} else if(msg.Selection == WoMenuSelection.NewAttachment){
				GoToAttachNew ();
			} else {
				GoToAction (msg.Event);
			}						
		}
		#endregion

		#region Go to menu action methods 
		/// <summary>
		/// The detail screens follow one pattern: finish this activity, publish a list-close
		/// message when this is a WoService, then start the target activity with WorkOrder.ID.
		/// </summary>
		protected virtual void GoToDetails ()
		{
			Finish ();
			CloseServiceList();
			StartActivity (WoDetailActivity.CreateWoDetailIntent<WoDetailActivity> (this, WorkOrder.ID));
		}

		protected virtual void GoToHistory ()
		{
			Finish ();
			CloseServiceList();
			StartActivity (WoDetailActivity.CreateWoDetailIntent<WoDetailHistoryActivity> (this, WorkOrder.ID));
		}

		protected virtual void GoToMessage ()
		{
			Finish ();
			CloseServiceList();
			StartActivity (WoDetailActivity.CreateWoDetailIntent<WoDetailMessageActivity> (this, WorkOrder.ID));
		}

		protected virtual void GoToAttachment ()
		{
			Finish ();
			CloseServiceList();
			StartActivity (WoDetailActivity.CreateWoDetailIntent<WoDetailAttachmentActivity> (this, WorkOrder.ID));
		}

		/// <summary>
		/// Passes the order id as the string parameter woId in a view model request. The translator
		/// turns that request into an intent, and ClearTop removes activities above an existing
		/// instance of the target.
		/// </summary>
		protected virtual void GoToService ()
		{
			Finish ();

			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("woId", WorkOrder.ID.ToString());

			var request = MvxViewModelRequest.GetDefaultRequest(typeof(WorkOrderServiceListViewModel));
			request.ParameterValues = param;

			var intent = AndroidViewModelRequestTranslator.GetIntentFor (request);

			intent.AddFlags (ActivityFlags.ClearTop);
			StartActivity (intent);
		}

		protected virtual void GoToCloseAction ()
		{
			Finish ();
			CloseServiceList();

			Dictionary<string, string> param = new Dictionary<string, string> ();
			param.Add ("woId", WorkOrder.ID.ToString());

			var request = MvxViewModelRequest.GetDefaultRequest(typeof(CloseWorkOrderViewModel));
			request.ParameterValues = param;

			var intent = AndroidViewModelRequestTranslator.GetIntentFor (request);

			intent.AddFlags (ActivityFlags.ClearTop);
			StartActivity (intent);
		}

		/// <summary>
		/// Unlike the other targets, this one does not finish, so the activity stays beneath the
		/// attach screen; the id travels as the WorkOrderID extra.
		/// </summary>
		protected virtual void GoToAttachNew ()
		{
			var intent = new Intent (this, typeof(AttachImage));
			intent.PutExtra ("WorkOrderID", WorkOrder.ID);
			StartActivity (intent);
		}

		protected virtual void GoToAction (WoHistoryEvent evt)
		{
			Finish ();
			CloseServiceList();
            
			WoDetailActionActivity.StartActivity (this, evt, WorkOrder.ID);
		}
		#endregion

		/// <summary>
		/// Publishes CloseListMessage only when this instance is a WoService activity.
		/// </summary>
		private void CloseServiceList()
		{
			if(this is WoService)
				Messenger.Publish (new CloseListMessage(this));
		}
	}
}
