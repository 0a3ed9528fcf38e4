/*
 * Shows the messages of one work order and lets the user write a new one in a panel on the same
 * screen. DataBind loads the messages into the adapter. The New button opens the panel and
 * disables itself and the submenu. Send posts a Message and, on success, closes the panel and
 * reloads the list. Cancel and Back close the panel, asking first if anything was typed.
 * CloseNewMessage is the one step that hides the panel and turns the button and submenu back on.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AS.Google.Analytics.Droid;
using Mellatra.Android.Activities.TR.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Android.Activities.TR
{	
	/// <summary>
	/// Portrait only; orientation and keyboard changes are handled without recreating the activity.
	/// </summary>
	[Activity (
		Label = "TRDetail"
		, ScreenOrientation = ScreenOrientation.Portrait
		, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
	public class WoDetailMessageActivity : AbstractTrWoActivity
	{
		private ListView listView;
		private LinearLayout newMessagePanel;
		private Button newBtn;
		private EditText subjectText;
        private EditText bodyText;
		private View cancelBtn;
		private View sendBtn;
		private MessageAdapter adapter;
	    
	     protected override void OnCreate (Bundle bundle)
		{   
			contentLayout = Resource.Layout.WoDetailMessage;
			base.OnCreate (bundle);

            this.SetHeaderTitle(AppGlobal.Resources.GetString("Messages").ToUpper());
	        SetDefaultMenuItem(303);

            adapter = new MessageAdapter(this);


            listView = FindViewById<ListView>(Resource.Id.messageList);
            listView.Adapter = adapter;

            newMessagePanel = FindViewById<LinearLayout>(Resource.Id.newMessagePanel);

		    subjectText = FindViewById<EditText>(Resource.Id.subject);
            bodyText = FindViewById<EditText>(Resource.Id.body);

            newBtn = FindViewById<Button>(Resource.Id.newBtn);
            cancelBtn = FindViewById<TextView>(Resource.Id.cancelBtn);
            sendBtn = FindViewById<TextView>(Resource.Id.saveBtn);

		    newBtn.Text = AppGlobal.Resources.GetString("New_Message");
            FindViewById<TextView>(Resource.Id.saveBtn).Text = AppGlobal.Resources.GetString("Send");
            FindViewById<TextView>(Resource.Id.cancelBtn).Text = AppGlobal.Resources.GetString("button_cancel");
		    bodyText.Hint = AppGlobal.Resources.GetString("New_Message");

            FindViewById<TextView>(Resource.Id.emptyText).Text = AppGlobal.Resources.GetString("No_Messages");
		    FindViewById<TextView>(Resource.Id.labelSubject).Text = AppGlobal.Resources.GetString("Subject");
		    FindViewById<TextView>(Resource.Id.labelNewMessage).Text = AppGlobal.Resources.GetString("New_Message");

		    // The compose area is shown only when SendMessages equals Read exactly; any other
		    // level makes it Invisible, which still keeps its space in the layout.
		    if (AppGlobal.User.SendMessages == FeatureAccessLevel.Read)
            {
                FindViewById<LinearLayout>(Resource.Id.newMessageHolder).Visibility = ViewStates.Visible;   
            }
		    else
		    {
                FindViewById<LinearLayout>(Resource.Id.newMessageHolder).Visibility = ViewStates.Invisible;   
		    }

            // The screen always opens with the compose panel closed and the controls enabled.
            CloseNewMessage();
		}

		protected override void OnResume ()
		{
		    // The screen name is assigned before base.OnResume runs, so it is in place for the
		    // base code.
		    ScreenName = "TR Messages";
            base.OnResume();
            newBtn.Click += OnNewClick;
            cancelBtn.Click += OnCancelClick;
            sendBtn.Click += OnSendClick;
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			
			newBtn.Click -= OnNewClick;
            cancelBtn.Click -= OnCancelClick;
            sendBtn.Click -= OnSendClick;

		}

		/// <summary>
		/// While the panel is open, Back goes through the cancel logic, including the discard
		/// prompt, instead of leaving the screen.
		/// </summary>
		public override void OnBackPressed ()
		{
            if (newMessagePanel.Visibility == ViewStates.Visible)
            {
                OnCancelClick(null, EventArgs.Empty);
            }
		    else
            {
                base.OnBackPressed();
            }
		}

		/// <summary>
		/// The message is tied to the current work order, and the send result is handled by
		/// OnMessageSave.
		/// </summary>
		private void OnSendClick(object sender, EventArgs e)
		{
			GlobalHelper.HideKeyboard (this);

            var data = new Mellatra.Employees.Api.Models.Message()
            {   
                Subject = subjectText.Text.Replace(System.Environment.NewLine, " ").Trim(), // no newline in subject
                Body = bodyText.Text.Trim(), // composed message
                WorkOrderID = WorkOrderID
            };

            UiHelper.DataBindAsync(this, Data.Messages.Send(data), OnMessageSave);
		}

        /// <summary>
        /// When both fields are empty, the panel closes at once; otherwise the user must confirm
        /// the discard first.
        /// </summary>
        private void OnCancelClick(object sender, EventArgs e)
        {
            GlobalHelper.HideKeyboard(this);
            if (subjectText.Text.IsEmpty() && bodyText.Text.IsEmpty())
			{
                CloseNewMessage();
                return;
            }

            UiHelper.Confirm(this, AppGlobal.Resources.GetString("discard_message"), CloseNewMessage);
        }

	    /// <summary>
	    /// Disabling New keeps the open panel from being cleared again. Both fields are reset for
	    /// each new message, and the keyboard opens on the subject field.
	    /// </summary>
	    private void OnNewClick(object sender, EventArgs e)
	    {
            EnableSubMenu(false);

	        newBtn.Enabled = false;
            newMessagePanel.Visibility = ViewStates.Visible;

            subjectText.Text = string.Empty;
            bodyText.Text = string.Empty;

            GlobalHelper.ShowKeyboard(this, subjectText);

	        GoogleAnalyticsTracker.GetInstance("UA-XXXXXXXX-X", 10).TrackScreenView("TR New Message", AppGlobal.IsOnline());
	    }

        /// <summary>
        /// The empty view is attached only after the first load, so the "no messages" text does not
        /// show before data arrives.
        /// </summary>
        protected override void DataBind ()
		{   
			base.DataBind ();

		    UiHelper.DataBindAsync(this, Data.Messages.GetByWorkOrder(WorkOrderID), x =>
		    {
                adapter.DataBind(x);
                if (listView.EmptyView == null)
                {
                    listView.EmptyView = FindViewById(Resource.Id.emptyText);
                }
            });
		}
			
	    /// <summary>
	    /// On success, the list is reloaded so the sent message appears; on failure, the panel
	    /// stays open with the typed text.
	    /// </summary>
	    private void OnMessageSave(Core.SaveResult result)
        {            
            if (result.IsValid)
            {
                CloseNewMessage();
                DataBind();
                return;
            }

            GlobalHelper.NotifyGeneralError(this, result);
        }

        private void CloseNewMessage()
        {
            newBtn.Enabled = true;
            newMessagePanel.Visibility = ViewStates.Gone;
            EnableSubMenu(true);
        }

        /// <summary>
        /// Overridden with an empty body, so the base call does nothing on this screen.
        /// </summary>
        protected override void LoadMesssageView(){/*ignore*/}
	}	
}
