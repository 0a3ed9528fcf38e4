/*
 * Builds the "Create" menu screen and the confirmation screen shown after a create action.
 * CreateList rebuilds a CreateListAdapter on every resume, and the adapter fills its rows from the
 * current user's flags. Row clicks bubble from each row view to the adapter's ItemSelectEvent and
 * then to CreateList, which picks the activity to start by comparing the row's text with localized
 * strings. CreateInspectionConfirmation publishes a completion message on OK or back, closes
 * itself and reopens the activity type named in its intent extra.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Content;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using System.Globalization;
using Android.OS;
using Android.Graphics;
using Mellatra.Core;
using Mellatra.SharedLib;
using Mellatra.Employees.Api.Models;
using Mellatra.Android;
using Mellatra.Android.Activities.Base;
using Mellatra.Android.Activities.Inspections.Create;
using Mellatra.Android.Activities.Inspections.MyWork;
using Mellatra.Android.Activities.Inspections.Overview;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Intent = Android.Content.Intent;

namespace Mellatra.Android.Activities.Create
{
    [Activity(
        Label = "CreateDone",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateInspectionConfirmation : Activity
    {
        /// <summary>
        /// Backing field for Messenger; it stays null until the property is first read.
        /// </summary>
        IMvxMessenger messenger;

        private IMvxMessenger Messenger
        {
            // Resolves the messenger from the container on first use and caches it in the field,
            // so later reads reuse the same instance.
            get { return messenger ??= Mvx.Resolve<IMvxMessenger>(); }
        }

        /// <summary>
        /// Assembly-qualified type name of the activity to reopen, read from the intent in
        /// OnCreate.
        /// </summary>
        private string returnActivityType;
        
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            
            // The window feature must be requested before SetContentView, or Android rejects the
            // request.
            RequestWindowFeature (WindowFeatures.NoTitle); 
            SetContentView (Resource.Layout.create_inspection_confirmation);
            
            // The resource text holds a literal backslash-n sequence, which is turned into a real
            // line break here.
            FindViewById<TextView> (Resource.Id.titleTV1).Text = AppGlobal.Resources.GetString ("create_done_title1", CultureInfo.CurrentCulture).Replace ("\\n", System.Environment.NewLine);
            FindViewById<TextView> (Resource.Id.okButtonTV).Text = AppGlobal.Resources.GetString ("OK");

            // With no "ReturnActivityType" extra, the screen falls back to
            // PendingRequiresCorrectionTask. The assembly-qualified form lets Type.GetType resolve
            // the type later.
            returnActivityType = Intent.GetStringExtra("ReturnActivityType") ?? typeof(PendingRequiresCorrectionTask).AssemblyQualifiedName;

            FindViewById<TextView> (Resource.Id.okButtonTV).Click += (sender, e) => ReturnToActivity();
        }

        /// <summary>
        /// Shared by the OK button and the back key, so both leave the screen the same way.
        /// </summary>
        void ReturnToActivity()
        {
            var message = new DoneCreatWorkOrderForInspectionMessage(this);
            // The message is published before this screen closes and before the return activity
            // starts.
            Messenger.Publish(message);
            Finish();
            var intent = new Intent (this, Type.GetType(returnActivityType));
            // ClearTop brings an existing instance of the target activity to the front and removes
            // the activities stacked above it.
            intent.AddFlags (ActivityFlags.ClearTop);
            StartActivity (intent); 
        }

        public override void OnBackPressed()
        {
            // The default back behaviour is replaced, so back also publishes the completion
            // message.
            ReturnToActivity();
        }
    }


    [Activity(
        Label = "Create List",
        ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = LaunchMode.SingleTask)]
    public class CreateList : ScreenMenu
    {
        protected View header;

        protected ListView createList;

        protected override void OnCreate(Bundle bundle)
        {
            // Chooses the screen_create layout before base.OnCreate runs; the FindViewById calls
            // below expect views from that layout.
            contentLayout = Resource.Layout.screen_create;
            base.OnCreate(bundle);

            header = FindViewById<RelativeLayout>(Resource.Id.header);
            createList = FindViewById<ListView>(Resource.Id.createList);

            SetDefaultMenuItem(3);
        }

        protected override void OnResume()
        {
            base.OnResume();

            SetHeaderBackgroundColor (Resource.Color.greenDark);
            SetHeaderTitle (AppGlobal.Resources.GetString ("Create").ToUpper ());

            // PopulateList installs a new adapter on each resume. The subscription on the next
            // line must come after it so that it attaches to the adapter now in use.
            PopulateList ();

            (createList.Adapter as CreateListAdapter).ItemSelectEvent += OnItemSelectEvent;
        }

        protected override void OnPause()
        {
            // Unsubscribes from the same adapter instance that OnResume subscribed to, because a
            // new adapter is only created on resume.
            base.OnPause();

            (createList.Adapter as CreateListAdapter).ItemSelectEvent -= OnItemSelectEvent;
        }

        /// <summary>
        /// Sender is the clicked row view. The choice is made by comparing that row's visible text
        /// with localized strings. "Work_Orders" and "Notifications" rows match no branch, so
        /// clicking them does nothing.
        /// </summary>
        void OnItemSelectEvent(object sender, EventArgs eventArgs)
        {
            var viewSelected = sender as View;
            string itemSelected = viewSelected.FindViewById<TextView> (Resource.Id.CreteText).Text;

            if (itemSelected == AppGlobal.Resources.GetString ("Tenant_Request")) 
            {
                StartActivity (typeof(Mellatra.Android.Create));
            } else if (itemSelected == AppGlobal.Resources.GetString ("Preventive_Maintenance")) 
            {
                StartActivity (typeof(CreateOnDemandWo));
            }
            else if (itemSelected == AppGlobal.Resources.GetString ("Emergency")) 
            {
                // The static frame selector is set before MainFrame is started, so it already
                // holds this value when that activity launches.
                MainFrame.FrameFragment = MainFrameFragment.CommunicationCriteria;
                StartActivity (typeof(MainFrame));
            }
            else if (itemSelected == AppGlobal.Resources.GetString ("Property_Inspections")) 
            {
                StartActivity (typeof(CreateOnDemandInspection));
            }
        }

        void PopulateList()
        {
            var createListAdapter = new CreateListAdapter (this);
            createListAdapter.GenerateList ();
            createList.Adapter = createListAdapter;
        }
    }

    /// <summary>
    /// Feeds the create menu's ListView with localized row labels. Header rows and entry rows share
    /// one layout and differ only in styling.
    /// </summary>
    public class CreateListAdapter : BaseAdapter<string>
    {
        ScreenBase context;

        List<String> createTypes;

        /// <summary>
        /// False while GenerateList is rebuilding the list; GetView returns blank placeholder views
        /// until it is true.
        /// </summary>
        bool isDataReady = false;

        public const int maxItemPerPage = 250;

        public event EventHandler ItemSelectEvent;

        public int totalCount {
            get;
            private set;
        }

        public int SelectedItemID {
            get;
            private set;
        }

        public CreateListAdapter (ScreenBase act)
        {
            context = act;
            totalCount = 0;
        }

        /// <summary>
        /// Reports zero rows before GenerateList has run and createTypes is still null.
        /// </summary>
        public override int Count
        {
            get
            {
                if (createTypes != null) 
                {
                    return createTypes.Count;
                }
                return 0;
            }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Always returns null; row text is read through the string indexer instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override string this[int position]
        {
            get { return createTypes[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (!isDataReady) 
            {
                return new LinearLayout (context);
            }

            View itemView = convertView;
            // The click handler is attached only to newly inflated rows. Recycled rows already
            // carry it, and removing before adding keeps a row from getting the handler twice.
            if (itemView == null) 
            {
                itemView = context.LayoutInflater.Inflate (Resource.Layout.create_item, parent, false);
                itemView.Clickable = true;
                itemView.Focusable = false;
                itemView.Click -= OnItemSelected;
                itemView.Click += OnItemSelected;
            }

            // Recycled rows are restyled for their new text on every call.
            itemView = LoadCreateItem (itemView, createTypes [position]);

            return itemView;
        }

        void OnItemSelected(object sender, EventArgs e)
        {
            // Stores the row view's Id, not the row position.
            SelectedItemID = (sender as View).Id;

            if (ItemSelectEvent != null) {
                ItemSelectEvent (sender, e);
            }
        }

        /// <summary>
        /// Rebuilds the row list from the current user's permission flags and then notifies the
        /// ListView. For example, with TR and PM shown, inspections hidden and the emergency
        /// section allowed, the rows are Work_Orders, Tenant_Request, Preventive_Maintenance,
        /// Notifications, Emergency.
        /// </summary>
        public void GenerateList()
        {
            this.isDataReady = false;
            this.createTypes = new List<string> ();

            if (AppGlobal.User.ShowTR)
                this.createTypes.Add (AppGlobal.Resources.GetString ("Tenant_Request"));

            if (AppGlobal.User.ShowPM)
                this.createTypes.Add (AppGlobal.Resources.GetString ("Preventive_Maintenance"));

            // Inspections need all three conditions. The access check relies on the
            // FeatureAccessLevel order, so AllowOnlyTasks and any higher level qualify.
            if (
                AppGlobal.User.ShowPI &&
                AppGlobal.User.IsAvailablePI &&
                AppGlobal.User.CanCreateInspections >= FeatureAccessLevel.AllowOnlyTasks
            ){
                this.createTypes.Add (AppGlobal.Resources.GetString ("Property_Inspections"));
            }

            // The Work_Orders header is added only when at least one work-order entry exists, and
            // it goes at index 0 above those entries.
            if (createTypes.Count > 0 ) {
                createTypes.Insert (0, AppGlobal.Resources.GetString ("Work_Orders"));
            }

            // The Notifications header and the Emergency entry are always added as a pair, after
            // the work-order group.
            if (AppGlobal.User.ShowEmergencySection && AppGlobal.User.NotificationPermission == FeatureAccessLevel.AllowToAccess) 
            {
                this.createTypes.Add (AppGlobal.Resources.GetString ("Notifications"));
                this.createTypes.Add (AppGlobal.Resources.GetString ("Emergency"));
            }

            this.isDataReady = true;
            this.NotifyDataSetChanged ();
        }

        /// <summary>
        /// Both branches set every style property, so a recycled view never keeps a header style on
        /// an entry row or the reverse.
        /// </summary>
        protected View LoadCreateItem(View item, string text)
        {
            item.FindViewById<TextView> (Resource.Id.CreteText).Text = text;
            item.FindViewById<TextView> (Resource.Id.CreteText).Gravity = GravityFlags.CenterVertical;

            item.FindViewById<TextView> (Resource.Id.CreteItemstatus).Visibility = ViewStates.Gone;

            // Header rows get a dark background, 20dp indent and white text. Their icons are
            // hidden, while entries keep a 40dp indent.
            if (text == AppGlobal.Resources.GetString ("Work_Orders") || text == AppGlobal.Resources.GetString ("Notifications"))
            {
                item.FindViewById<RelativeLayout> (Resource.Id.ItemLayout).SetBackgroundColor (context.Resources.GetColor (Resource.Color.greenDarkV2));
                item.FindViewById<TextView>(Resource.Id.CreteText).SetPadding (Mellatra.Android.GlobalHelper.DipToPixel (context, 20), 0, 0, 0);
                item.FindViewById<TextView>(Resource.Id.CreteText).SetTextColor (Color.White);

                item.FindViewById<ImageView> (Resource.Id.SelectedIconIV).Visibility = ViewStates.Gone;
                item.FindViewById<ImageView> (Resource.Id.DisclosureIV).Visibility = ViewStates.Invisible;
            } else {
                item.FindViewById<RelativeLayout> (Resource.Id.ItemLayout).SetBackgroundColor (Color.White);
                item.FindViewById<TextView>(Resource.Id.CreteText).SetPadding (Mellatra.Android.GlobalHelper.DipToPixel (context, 40), 0, 0, 0);
                item.FindViewById<TextView>(Resource.Id.CreteText).SetTextColor (context.Resources.GetColor (Resource.Color.greenDarkV2));

                item.FindViewById<ImageView> (Resource.Id.SelectedIconIV).Visibility = ViewStates.Visible;
                item.FindViewById<ImageView> (Resource.Id.DisclosureIV).Visibility = ViewStates.Visible;
            }

            return item;
        }
    }
}
