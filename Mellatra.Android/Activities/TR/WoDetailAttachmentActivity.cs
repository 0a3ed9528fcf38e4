/*
 * Lists a work order's file attachments and offers a button to add a new one. OnCreate builds a
 * generic MellatraAdapter that uses the AttachmentListItem layout and this class's bind callback,
 * and attaches it to the AttachmentList view. The click and selection handlers are attached in
 * OnResume and removed in OnPause, so they run only while the screen is in front. DataBind loads
 * the attachments for WorkOrderID asynchronously and passes them to the adapter.
 */
namespace Mellatra.Android.Activities.TR {
	using Adapters;
	using Mellatra.Employees.Api.Models;
	using Mellatra.Android.Adapters;
	using Mellatra.Core;
	using static Mellatra.Core.Data;
	using global::Android.App;
	using global::Android.OS;
	using global::Android.Widget;
	using System;
	using System.Collections.Generic;

	[Activity (
		Label = "TRDetail",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
	public class WoDetailAttachmentActivity : AbstractTrWoActivity {
		
		// Declare our views being
		private Button newBtn;

		// Attachment List
		private AttachmentList attachList;
		private MellatraAdapter<AttachmentViewHolder, FileAttachment> adapter;

		protected override void OnCreate (Bundle bundle)
		{
			this.contentLayout = Resource.Layout.WoDetailAttachment;
			base.OnCreate (bundle);

			this.SetHeaderTitle(AppGlobal.Resources.GetString ("Attachments").ToUpper());
			this.SetDefaultMenuItem(304);

			this.newBtn = FindViewById<Button>(Resource.Id.newBtn);

			// The bind callback is passed in, so no adapter subclass is needed for attachment
			// rows.
			this.adapter = new MellatraAdapter<AttachmentViewHolder, FileAttachment>(this, Resource.Layout.AttachmentListItem, this.OnBindItemView);
			this.attachList = FindViewById<AttachmentList>(Resource.Id.trdetail_childlist);

			this.attachList.Adapter = this.adapter;

			this.newBtn.Text = AppGlobal.Resources.GetString("New_Attachment");

			TextView emptyText = FindViewById<TextView>(Resource.Id.empty);
			emptyText.Text = AppGlobal.Resources.GetString("No_Attachments");
		}


		protected override void OnResume()
		{
			this.ScreenName = "TR Attachments";
			base.OnResume ();
			this.newBtn.Click += this.OnNewClick;
			this.adapter.ItemSelected += this.OnItemSelected;
		}

		/// <summary>
		/// This mirrors the subscriptions made in OnResume. Without it, each resume would add
		/// another handler, and a single tap would run it several times.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause ();
			this.newBtn.Click -= this.OnNewClick;
			this.adapter.ItemSelected -= this.OnItemSelected;
		}

		/// <summary>
		/// The list view decides what to do with the chosen attachment.
		/// </summary>
		private void OnItemSelected (object sender, MellatraItemSelectedEventArgs<FileAttachment> args) {
			attachList.OnAttachmentSelected(args.Item);
		}

		private void OnNewClick (object sender, EventArgs e) {
			LoadAttachNewView ();
		}

		/// <summary>
		/// Fills the two text views of a row from the attachment's string form and its formatted
		/// size.
		/// </summary>
		private void OnBindItemView(AttachmentViewHolder viewHolder, FileAttachment attachment) {
			viewHolder.FileName.Text = attachment.ToString ();
			viewHolder.FileSize.Text = attachment.GetFileSizeString();
		}

		protected override void DataBind() {
			base.DataBind ();			
			this.DataBindAsync (FileAttachments.GetByWorkOrder(WorkOrderID, Module.ServicesAndPM),
				(IEnumerable<FileAttachment> x) => {
					this.adapter.DataBind(x);
					// The empty view is attached only after the first load, so the "no
					// attachments" text does not appear before data arrives. The null check makes
					// this happen once.
					if (this.attachList.EmptyView == null) {
						this.attachList.EmptyView = FindViewById (Resource.Id.empty);
					}
				}, true);
		}


		#region LoadViews

		protected override void LoadAttachmentView () {	}

		#endregion

	}
}
