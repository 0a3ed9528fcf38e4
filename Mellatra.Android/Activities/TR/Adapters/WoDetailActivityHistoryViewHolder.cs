using Android.Widget;
using Android.Views;
using Android.App;
using Mellatra.Android.Adapters;
using Mellatra.Core;
using System;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.ViewModels;

namespace Mellatra.Android.Activities.TR.Adapters {
	public class HistoryViewHolder : MellatraViewHolder {

		/// <summary>
		/// Shared by all holders and loaded once on the first BindView.
		/// </summary>
		private static string timeTakenString;

		public LinearLayout StatusLayout { get; private set; }
		public TextViewRotate StatusText { get; private set; }
		public TextView NameText { get; private set; }
		public TextView DateText { get; private set; }	
		public TextView DetailNoteText { get; private set; }
		public TextView TimeTakenText { get; private set; }
		public TextView TaskDescriptionText { get; private set; }

		public override void BindView (View view) {
			this.StatusLayout = view.FindViewById<LinearLayout>(Resource.Id.iconLayout);
			this.NameText = view.FindViewById<TextView> (Resource.Id.empName);
			this.DateText = view.FindViewById<TextView> (Resource.Id.dateTime);
			this.DetailNoteText = view.FindViewById<TextView> (Resource.Id.detailNote);
			this.TimeTakenText = view.FindViewById<TextView> (Resource.Id.timeTaken);
			this.TaskDescriptionText = view.FindViewById<TextView> (Resource.Id.taskDescription);

			// Created here, but added to StatusLayout only on the first SetContextData.
			this.StatusText = new TextViewRotate (view.Context);
			this.StatusText.SetTextColor (global::Android.Graphics.Color.White);
			this.StatusText.Gravity = GravityFlags.Center;
			this.StatusText.SetTypeface (global::Android.Graphics.Typeface.DefaultBold, global::Android.Graphics.TypefaceStyle.Bold);
			this.StatusText.SetTextSize (global::Android.Util.ComplexUnitType.Dip, 14);

			if (timeTakenString == null) {
				timeTakenString = AppGlobal.Resources.GetString ("TimeTaken") + ": ";
			}
		}

		/// <summary>
		/// Sets the context data.
		/// </summary>
		/// <param name="dt">item to show.</param>
		/// <param name="activity">An activity, used to decide if we should use PM format dates.</param>
		public void SetContextData (WoHistory dt, Activity activity) {
			
			#region set the color and style of image

			// only create the rotatable text view if the statusLayout currently has zero children
			if (this.StatusLayout.ChildCount == 0) {
				// Try to render this image according to Google's recommended sizing technique.
				// 113dp on large/Xhigh, or 56dp on medium/mdpi
				// Since we're displaying a huge block of text, we'll max out at the large/Xhigh
				// But try to make the size square, and maybe make it 1 dp larger than the combined width of the text
				int baseSize = GlobalHelper.DipToPixel (activity, 113);
				// The square grows past 113dp only when the label is wider. E.g. at 2x density
				// baseSize is 226px, and a 250px label gives 270px. Width is 0 before layout, so
				// baseSize applies then.
				int size = (this.StatusText.Width > baseSize) ? this.StatusText.Width + 20 : baseSize;
				var statusLayoutParams = new LinearLayout.LayoutParams (size, size);
				this.StatusText.LayoutParameters = statusLayoutParams;
				this.StatusLayout.AddView (this.StatusText);
			}
			this.StatusText.Text = AppGlobal.Resources.GetString(dt.Event);

			#endregion

			this.NameText.Text = dt.EmployeeFirstName + " " + dt.EmployeeLastName;

			// Matched by type name, so any other activity name, including a subclass, gets the
			// full date-time format.
			if (activity.GetType ().Name == "PMHistory") {

				//lastAssigned only has a value for WoHistoryEvents: 154 or 156 or 148 or 150 or 152 or 158 		
				// all those WoHistoryEvents happen to ALWAYS have value in lastAssigned, so we'll use that for a check
				// this formatting is to match the TR Format 8/6/19 @ 3:37PM
				if (dt.Event == WoHistoryEvent.Complete1
					|| dt.Event == WoHistoryEvent.Complete2
					|| dt.Event == WoHistoryEvent.Unassigned
					|| dt.Event == WoHistoryEvent.UnassignedEmp1
					|| dt.Event == WoHistoryEvent.UnassignedEmp2
					|| dt.Event == WoHistoryEvent.Pause)
				{
					DateText.Text = dt.Date.ToString(AppGlobal.Resources.GetString("Local_Full_Date_Time_Format"));
				}
				else {
					DateText.Text = dt.Date.ToString(AppGlobal.Resources.GetString("Local_Date_Format"));
				}
			} else {
				// UpdateHistory 
				DateText.Text = dt.Date.ToString(AppGlobal.Resources.GetString("Local_Full_Date_Time_Format"));
			}
			// only set the notes if they contain values
			if (!this.HideHistoryNotes(dt))
				this.DetailNoteText.Text = dt.Notes;
			else
				this.DetailNoteText.Text = string.Empty;

			string time_taken = string.Empty;

			// set the time taken for status PAUSE also, it loooks awkward without it
			if (dt.TimeTaken > 0)
			{
				time_taken = timeTakenString + dt.GetTimeTaken();
				TimeTakenText.Visibility = ViewStates.Visible;
				TimeTakenText.Text = time_taken.Trim();
			}
			// force a 0 min if we're looking for history for pm status pending
			else if (dt.Event == WoHistoryEvent.Pending && dt.TimeTaken == 0 && activity.GetType().Name == "PMHistory") {
				// A Pending entry with zero time shows 0 min only on PMHistory; elsewhere the row
				// is hidden.
				time_taken = timeTakenString + " 0" + AppGlobal.Resources.GetString("min");
				TimeTakenText.Visibility = ViewStates.Visible;
				TimeTakenText.Text = time_taken.Trim();
			}
			else {
				// Set to Gone explicitly so a recycled row does not keep an earlier value.
				TimeTakenText.Visibility = ViewStates.Gone;
			}

			// task description will only show if the tast description value exists
			if (dt.WoTaskId != null) {
				// all the text
				TaskDescriptionText.Text = dt.TaskDescription;
				// Paired with Gone below for the same recycling reason.
				TaskDescriptionText.Visibility = ViewStates.Visible;
			} else {
				TaskDescriptionText.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Notes are hidden only for dollar-amount and parts-time events, when billing approval is
		/// in use and the user has less than Read access to service dollar values.
		/// </summary>
		private bool HideHistoryNotes(WoHistory dt)
		{
			var hideDollarData = false;

			if (dt.Event == WoHistoryEvent.DollarAmount
				|| dt.Event == WoHistoryEvent.PartsTime)
			{
				if (AppGlobal.User.UsesBillingApproval)
				{
					hideDollarData = AppGlobal.User.ShowServiceDollarValues < FeatureAccessLevel.Read;
				}
			}

			return hideDollarData;
		}

	}
}
