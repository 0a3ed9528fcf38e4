/*
 * Shows the details tab of a TR work order. OnCreate sets the WoDetail layout, hides the parts of
 * the shared dynamicLayout this screen does not use, sets labels and caches the value text views.
 * BindWorkOrder then fills those views from a WorkOrderTr after the base class's own binding. The
 * contact and tenant call rows start hidden and appear only when a phone number is present. If the
 * work order has custom fields, they are listed in a ListView whose height is set by measuring
 * every row.
 */
namespace Mellatra.Android.Activities.TR {
	using Adapters;
	using Mellatra.Employees.Api.Models;
	using Core;
	using static Core.Data;
	using Core.ViewModels;
	using global::Android.App;
	using global::Android.Content;
	using global::Android.OS;
	using global::Android.Text;
	using global::Android.Views;
	using global::Android.Widget;

	[Activity (
		Label = "TRDetail",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		ConfigurationChanges = global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation)]
	public class WoDetailActivity : AbstractTrWoActivity {
		private View additionalDetailsView;
		private TextView statusText;
		private TextView tenantName;
		private TextView contactName;
		private TextView assigneeText;
		private TextView instructionsText;
		private TextView contactPhoneNumber;
		private TextView tenantPhoneNumber;
		/// <summary>
		/// Replaced on each bind. Its length decides whether the custom field list is shown.
		/// </summary>
		public CustomFields[] customFieldItems;
		private ListView listView;

		/// <summary>
		/// The generic parameter chooses which work order screen opens, and the ID travels as the
		/// "WorkOrderID" extra. For example,
		/// CreateWoDetailIntent&lt;WoDetailHistoryActivity&gt;(ctx, 42) builds an intent for the
		/// history screen carrying 42.
		/// </summary>
		public static Intent CreateWoDetailIntent<T> (Context context, int workOrderID) where T : AbstractTrWoActivity {
			var intent = new Intent (context, typeof(T));
			intent.PutExtra ("WorkOrderID", workOrderID);
			return intent;
		}

		protected override void OnCreate(Bundle bundle) 
		{
			// As in the other TR detail activities, contentLayout is set before base.OnCreate. The
			// lookups below need views from WoDetail.
			this.contentLayout = Resource.Layout.WoDetail;
			base.OnCreate (bundle);

			this.SetHeaderTitle(AppGlobal.Resources.GetString("Details").ToUpper());
			this.SetDefaultMenuItem(301);

			// Create your application here
			this.additionalDetailsView = FindViewById(Resource.Id.dynamicLayout);

			// The shared layout also carries editing controls, such as the assignee spinner and
			// notify and follow-up options, which this read-only screen hides. The custom field
			// block stays hidden until BindWorkOrder finds fields.
			this.additionalDetailsView.FindViewById (Resource.Id.assigneeCurrentText).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.assigneeCurrentValue).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.instructionsDescTenantLayout).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.assigneeSpinner).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.notifyLayout).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.followupCbLayout).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.llCustomFields).Visibility = ViewStates.Gone;

			// set text for all our stuff on the additional details
			this.additionalDetailsView.FindViewById<TextView>(Resource.Id.status_title_TR).Text = AppGlobal.Resources.GetString("Status");
			this.additionalDetailsView.FindViewById<TextView>(Resource.Id.tenant_title_WO).Text = AppGlobal.Resources.GetString("Tenant");
			this.additionalDetailsView.FindViewById<TextView>(Resource.Id.contact_title_TR).Text = AppGlobal.Resources.GetString("Contact");
			this.additionalDetailsView.FindViewById<TextView>(Resource.Id.assignedToText).Text = AppGlobal.Resources.GetString("widAssignedTo");

			// show the instructions
			this.additionalDetailsView.FindViewById (Resource.Id.instructionsTextLayout).Visibility = ViewStates.Visible;
			this.additionalDetailsView.FindViewById (Resource.Id.instructionsLayout).Visibility = ViewStates.Visible;

			this.additionalDetailsView.FindViewById<TextView>(Resource.Id.instructionsText).Text = AppGlobal.Resources.GetString("Instructions");

			// make the call area hidden
			this.additionalDetailsView.FindViewById (Resource.Id.callContactLayout).Visibility = ViewStates.Gone;
			this.additionalDetailsView.FindViewById (Resource.Id.callTenantLayout).Visibility = ViewStates.Gone;

			// setup the call button
			this.contactPhoneNumber = additionalDetailsView.FindViewById<TextView> (Resource.Id.contactPhoneNumberTR);
			this.tenantPhoneNumber = additionalDetailsView.FindViewById<TextView> (Resource.Id.tenantPhoneNumberWO);

			// setup data fields varialbes
			this.statusText = additionalDetailsView.FindViewById<TextView>(Resource.Id.statusCurrentValue);
			this.tenantName = additionalDetailsView.FindViewById<TextView>(Resource.Id.tenantCurrentValue);
			this.contactName = additionalDetailsView.FindViewById<TextView>(Resource.Id.contactCurrentValue);
			this.assigneeText = additionalDetailsView.FindViewById<TextView>(Resource.Id.assignToCurrentValue);
			this.instructionsText = additionalDetailsView.FindViewById<TextView>(Resource.Id.instructionsTextView);
		}

		protected override void OnResume()
		{
			this.ScreenName = "TR Detail";
			base.OnResume ();
		}

		/// <summary>
		/// The base binding runs first, then the fields cached in OnCreate are filled.
		/// </summary>
		protected override void BindWorkOrder(WorkOrderTr wo) {
			base.BindWorkOrder (wo);

			// The status value is used as a resource key, so the label shown is the localized text
			// for that key.
			this.statusText.Text = AppGlobal.Resources.GetString (wo.Status);
			this.tenantName.Text = wo.TenantName;
			this.contactName.Text = wo.ContactName;

			this.customFieldItems = wo.CustomFields;

			// set assignee text
			if (wo.EmployeeAssignedID == 0) {
				this.assigneeText.TextFormatted = Html.FromHtml ("<i>" + AppGlobal.Resources.GetString ("UNASSIGNED") + "</i>");
			} else {
				if (wo.EmployeeAssignedID != AppGlobal.User.EmployeeID)
					this.assigneeText.Text = wo.GetEmployeeAssignedName ();
				else 
					this.assigneeText.TextFormatted = Html.FromHtml ("<i>" + AppGlobal.Resources.GetString ("You") + "</i>");

			}
			// set instruction text
			this.instructionsText.Text = wo.Instructions;

			// setup the call button
			this.contactPhoneNumber.Text = wo.ContactPhoneNumber;
			this.tenantPhoneNumber.Text = wo.TenantPhoneNumber;

			// The call rows are hidden in OnCreate and switched on here only for a non-empty
			// number.
			if (!string.IsNullOrEmpty(wo.ContactPhoneNumber))
				this.additionalDetailsView.FindViewById (Resource.Id.callContactLayout).Visibility = ViewStates.Visible;
				
			if (!string.IsNullOrEmpty(wo.TenantPhoneNumber))
				this.additionalDetailsView.FindViewById (Resource.Id.callTenantLayout).Visibility = ViewStates.Visible;
			// load all the custom fields

			if (customFieldItems.Length > 0) {
				// This list is found from the activity's root view, not from
				// additionalDetailsView.
				this.listView = FindViewById<ListView> (Resource.Id.customFieldList);

				// shows our liner layout which should then show our items within
				var rootNode = additionalDetailsView.FindViewById<LinearLayout> (Resource.Id.llCustomFields);
				rootNode.Visibility = ViewStates.Visible;

				// attach our base adapters to the list view
				listView.Adapter = new CustomFieldsAdapter (this, wo.CustomFields);

				// necessary to actually show the items in the listview
				setListViewHeightBasedOnChildren (listView);
			}
		}
			
		/// <summary>
		/// Builds each row fresh with GetView(i, null) and measures it at up to 300dp wide with
		/// unspecified height. It then adds the row heights, one divider between each pair of rows,
		/// and 100 extra pixels. For example, at density 2 the width limit is 600px, and three rows
		/// of 120px with 2px dividers give 360 + 4 + 100 = 464px.
		/// </summary>
		public void setListViewHeightBasedOnChildren (ListView listView) {
			var count = listView.Adapter.Count;
			var totalHeight = 0;
			for (int i = 0; i < count; i++) {
				View listItem = listView.Adapter.GetView (i, null, listView);
				const float Width = 300f; 
				var MeasureWidth = (int)(Width * listView.Resources.DisplayMetrics.Density);
				listItem.Measure (View.MeasureSpec.MakeMeasureSpec (MeasureWidth, MeasureSpecMode.AtMost),
					View.MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified));
				int itemHeight = listItem.MeasuredHeight; 
				totalHeight += itemHeight; 
			}

			// With count rows there are count - 1 dividers. This method is called only when there
			// is at least one custom field.
			var divHeight = listView.DividerHeight * (count - 1);

			// took the liberty of adding 100 for padding
			listView.LayoutParameters.Height = totalHeight + divHeight + 100;
			listView.RequestLayout();
		}

		#region LoadViews

		/// <summary>
		/// Left empty. The attachment and history activities do the same, each emptying the loader
		/// named after itself.
		/// </summary>
		protected override void LoadAdditionalDetailView () {
		}
		#endregion

	}
}
