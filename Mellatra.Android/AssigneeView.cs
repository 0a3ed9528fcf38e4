/*
 * Shows a full-screen dialog where the user picks an assignee from tabbed lists of employees,
 * vendors and pools, and hands the chosen item back through a callback. The caller passes a
 * property ID, a module and an onSave action to the constructor, then calls Show, which runs
 * OnCreate to set up the layout and build an AssigneeAdapter from those values. Each time the
 * window gains focus, and on each tab click, the tab indicator moves and the adapter's ViewMode
 * changes. When the adapter raises ItemSelectEvent, the selected item goes to onSave and the
 * dialog closes. ShowPoolTab and ShowOnlyEmployee look up views, so they work only after OnCreate
 * has set the content view.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Mellatra.Android.Activities.Model;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.PropertyManager;
using Mellatra.Employees.Api.Models;
using Mellatra.Core.ViewModels;
using Android.Runtime;
using static Mellatra.Core.Extensions;
using Mellatra.Core;
using Newtonsoft.Json;
using Java.Lang;
using Android.Database;

namespace Mellatra.Android
{
    public class AssigneeArgs : IListView
    {
        public int ID{ get; set;}
        public string Name { get; set;}
    }

    /// <summary>
    /// Assignee View Page
    /// </summary>
    [Activity(Label = "Employee", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/full_screen_dialog")]
    public class AssigneeView : Dialog
	{
		Context _context;
        LinearLayout tabMaker;
        ListView view;
        AssigneeAdapter adpt;
		/// <summary>
		/// Receives the chosen item. It may be null, in which case a selection only dismisses the
		/// dialog.
		/// </summary>
		Action<GenericListView> onSave;
		/// <summary>
		/// Module and property ID are only stored here and read when OnCreate builds the adapter,
		/// so the constructor must set them before Show.
		/// </summary>
		Core.Module aType;
		int pid;
        string title;

		/// <summary>
		/// All employee list view
		/// </summary>
		/// <param name="context">The Context.</param>
        public AssigneeView(Context context) : base(context)
		{
            _context = context;
		}

		/// <summary>
		/// Title falls back to the localized assignee_title string when it is null or empty.
		/// </summary>
		public AssigneeView(Context context, int PropertyID, Action<GenericListView> OnSave, Core.Module AssigneeType,string Title = null)
			: this(context)
		{
			pid = PropertyID;
			onSave = OnSave;
			aType = AssigneeType;
            if (!string.IsNullOrEmpty(Title))
            {
                title = Title;
            }
            else
            {
                title = AppGlobal.Resources.GetString("assignee_title");
            }

		}
		/// <summary>
		/// Setting false hides the pool tab and re-weights the other two tabs. Setting true only
		/// makes the pool tab visible again.
		/// </summary>
		public bool ShowPoolTab
		{
			set
			{
				if (value)
				{
					FindViewById(Resource.Id.poolTxt).Visibility = ViewStates.Visible;
				}
				else
				{
					HidePoolTab();
				}
			}
			get { return FindViewById(Resource.Id.poolTxt).Visibility == ViewStates.Visible; }
		}
		/// <summary>
		/// Setting true hides the pool, vendor and employee tab labels plus one more view looked up
		/// by raw ID. Setting false changes nothing, and the getter checks only the pool and vendor
		/// labels.
		/// </summary>
		public bool ShowOnlyEmployee
		{
			set
			{
				if (value)
				{
					FindViewById(Resource.Id.poolTxt).Visibility = ViewStates.Gone;
					FindViewById(Resource.Id.vendorTxt).Visibility = ViewStates.Gone;
                    FindViewById(Resource.Id.employeeTxt).Visibility = ViewStates.Gone;
                    FindViewById(2131231550).Visibility = ViewStates.Gone;
				}
			}
			get { return FindViewById(Resource.Id.poolTxt).Visibility == ViewStates.Gone && FindViewById(Resource.Id.vendorTxt).Visibility == ViewStates.Gone; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// The window feature is requested before SetContentView, because Android rejects
			// feature requests once content has been set.
			this.RequestWindowFeature(1);
			this.Context.SetTheme(Resource.Style.Theme_Dialog_Transparent);
			base.SetContentView(Resource.Layout.Assignee);
			this.FindViewById(Resource.Id.actionBar).SetBackgroundResource(2131034113);
			this.FindViewById(Resource.Id.Loading).Visibility = ViewStates.Invisible;
			FindViewById<TextView>(Resource.Id.employeeTxt).Text = AppGlobal.Resources.GetString("Employees");
			FindViewById<TextView>(Resource.Id.vendorTxt).Text = AppGlobal.Resources.GetString("Vendors");
			FindViewById<TextView>(Resource.Id.poolTxt).Text = AppGlobal.Resources.GetString("Pools");
			this.FindViewById(Resource.Id.closeBtn).Click += delegate(object sender, EventArgs e)
			{
				this.Dismiss();
			};
			this.Window.SetLayout(-1, -1);
			this.view = base.FindViewById<ListView>(2131231662);
            var v = GlobalHelper.GetNoDataView((Activity)_context, AppGlobal.Resources.GetString("No_Assignee_available"));

            // The no-data view is also added to headView because ListView only toggles the
            // visibility of an EmptyView that is already in the view hierarchy.
            this.view.EmptyView = v;
            base.FindViewById<LinearLayout>(Resource.Id.headView).AddView(v);

			base.FindViewById<TextView>(Resource.Id.actionHeadLine).Text = title;
			this.tabMaker = base.FindViewById<LinearLayout>(Resource.Id.tabIndicator);
			LinearLayout linearLayout = base.FindViewById<LinearLayout>(Resource.Id.tabsBar);
			// Every child of the tab bar shares one handler. SetSelect later maps the clicked view
			// to a list mode by its ID.
			for (int i = 0; i < linearLayout.ChildCount; i++)
			{
				linearLayout.GetChildAt(i).Click += new EventHandler(this.OnTabClick);
			}
			linearLayout.Dispose();
			// The adapter is built here from pid and aType. With the one-argument constructor
			// these stay at their defaults.
			this.adpt = new AssigneeAdapter(this._context,pid,aType);
			this.view.Adapter = this.adpt;
			this.adpt.ItemSelectEvent += this.OnListSelected;
		}

        /// <summary>
        /// Each focus gain resets the selection to the employee tab. By this point the tabs have
        /// been laid out, so SetSelect can read real widths and positions.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);
            if (!hasFocus)
                return;
			this.SetSelect(null);
        }

        private void OnTabClick(object sender, EventArgs e)
		{
            this.SetSelect((View)sender);
		}

		/// <summary>
		/// Places the indicator under the tab: its width is the tab width minus 4 dp, it starts 2
		/// dp in from the tab's left edge, and it is bottom-aligned. For example, a tab 200 px wide
		/// at left 100 with 2 dp = 3 px gives an indicator 194 px wide starting at 103.
		/// </summary>
		private void SetSelect(View v)
		{
			if (v == null)
			{
				v = FindViewById<TextView>(Resource.Id.employeeTxt);
			}
			RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(v.Width - GlobalHelper.DipToPixel((Activity)_context, 4), this.tabMaker.Height);
			layoutParams.LeftMargin = v.Left + GlobalHelper.DipToPixel((Activity)_context, 2);
			layoutParams.TopMargin = v.Height - this.tabMaker.Height;
			this.tabMaker.LayoutParameters = layoutParams;
			this.ChangeView(v.Id);
		}

		/// <summary>
		/// Reads the selection back from the list's adapter through IGeneralAdapter rather than
		/// from the event arguments. The dialog closes whether or not a callback exists.
		/// </summary>
		private void OnListSelected(object sender, EventArgs e)
		{
			if (this.onSave != null)
			{
				IGeneralAdapter<GenericListView> generalAdapter = (IGeneralAdapter<GenericListView>)this.view.Adapter;
				GenericListView arg = generalAdapter.GetItemAt(generalAdapter.GetSelectedID());
				this.onSave(arg);
			}
			this.Dismiss();
		}

		/// <summary>
		/// Each tab ID maps to an adapter mode. Any other ID detaches the adapter, so the list
		/// falls back to its empty view.
		/// </summary>
		private void ChangeView(int id)
		{
			switch (id)
			{
			case Resource.Id.employeeTxt:
				this.adpt.ViewMode = AssigneeAdapterDataType.Employees;
				break;
			case Resource.Id.vendorTxt:
				this.adpt.ViewMode = AssigneeAdapterDataType.Vendor;
				break;
			case Resource.Id.poolTxt:
				this.adpt.ViewMode = AssigneeAdapterDataType.Pool;
				break;
			default:
				if (this.view != null)
				{
					this.view.Adapter = null;
				}
				break;
			}
			// Scrolls back to the top after every switch.
			this.view.SetSelection(0);
		}

		/// <summary>
		/// Gives the employee and vendor tabs zero width and equal weight so they split the bar
		/// once the pool tab is gone.
		/// </summary>
		private void HidePoolTab()
		{
			FindViewById(Resource.Id.poolTxt).Visibility = ViewStates.Gone;
			FindViewById(Resource.Id.employeeTxt).LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1.5f);
            FindViewById(Resource.Id.vendorTxt).LayoutParameters = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1.5f);
		}
	}
}
