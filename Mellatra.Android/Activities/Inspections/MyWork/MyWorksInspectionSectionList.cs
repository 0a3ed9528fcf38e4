/*
 * Android screens for inspection work. A section-list activity shows an inspection's floors in a
 * swipeable pager with a tab indicator, and picking a page runs the view model's floor-selection
 * command. An apply-all activity and a task-detail activity follow. The task-detail screen binds
 * its submit and create-work-order buttons to the task's edit flag, draws thumbnail strips for
 * saved and pending attachments, and gates new camera attachments behind a count limit and runtime
 * permissions. The pager adapter reads Floors from its owning activity on every call, so page
 * count and titles follow the view model's current state, and each page is a fragment that
 * inflates a layout bound to that same view model.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Views;

using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid.Fragging.Fragments;
using Cirrious.MvvmCross.Droid.Fragging;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using System.Runtime.CompilerServices;
using Android.Content;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
	[Activity(
		Label = "Inspeciton Section List",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
		LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop,
		Theme = "@style/Theme.PageIndicatorDefaults")]
	public class MyWorksInspectionSectionList : BaseInspectionViewPager
	{
		/// <summary>
		/// Wires the pager, its adapter and the tab indicator. The indicator is given the
		/// page-change listener, so OnPageSelected below is reached through the indicator rather
		/// than straight from the pager.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.CollectionPager = FindViewById<ViewPager>(Resource.Id.collection_pager);
			this.CollectionPager.Adapter = this.CollectionPagerAdapter = new PagerAdapter(this.SupportFragmentManager, this);
			this.CollectionPager.SetOnTouchListener(this);

			this.PageIndicator = FindViewById<TabPageIndicator>(Resource.Id.indicator);
			this.PageIndicator.SetViewPager(CollectionPager);
			this.PageIndicator.SetOnPageChangeListener(this);

			// Watches the view model's "Floors" property and routes changes to the inherited
			// CollectionChangedEventHandler; the listener is kept in CollectionSubscription so it
			// stays referenced while the activity lives.
			CollectionSubscription = new MvxPropertyChangedListener(ViewModel).Listen("Floors", CollectionChangedEventHandler);
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			// Registers this activity with the presenter as the top activity for
			// InspectionSectionListViewModel.
			Mvx.Resolve<ICustomPresenter>().RegisterTopActivity<InspectionSectionListViewModel>(this);
		}

		protected override string Title
		{
			get { return ViewModel.Title; }
		}

		protected override int LayoutResourceID
		{
			get { return LayoutConstants.InspectionSectionListView; }
		}

		/// <summary>
		/// Typed view of the base view model; the cast throws if a different view model type was
		/// set.
		/// </summary>
		public new InspectionSectionListViewModel ViewModel {
			get { return (InspectionSectionListViewModel) base.ViewModel; }
			set { base.ViewModel = value; }
		}

		/// <summary>
		/// Ignores a null Floors list, an out-of-range position and a reselection of the page
		/// already recorded in PreviousItem. Example: with three floors, moving from page 0 to page
		/// 1 runs SelectFloor with the second floor and sets PreviousItem to 1; a further selection
		/// of page 1 then does nothing.
		/// </summary>
		public override void OnPageSelected (int position)
		{
            if (ViewModel.Floors != null && position >= 0 && position < ViewModel.Floors.Count() && position != PreviousItem)
			{
				var selectedFloor = ViewModel.Floors.ElementAt(position);
                ViewModel.SelectFloor.Execute(selectedFloor);
                PreviousItem = position;
            }
		}

		/// <summary>
		/// Back first closes the right menu if it is open; only when it is closed does it go to the
		/// inspection details instead of the default back handling.
		/// </summary>
		public override void OnBackPressed()
		{
            if (rightMenu.IsMenuShowing)
            {
                UiHelper.Hide(rightMenu);
                return;
            }
            BackToInspectionDetails();
		}

		/// <summary>
		/// Holds the activity itself rather than a view model, so each call sees whichever view
		/// model the activity has at that moment.
		/// </summary>
		class PagerAdapter : FragmentStatePagerAdapter
		{
			// Adapter that takes a PageActivity so it can access it's ViewModel.
			protected readonly MyWorksInspectionSectionList PagerActivity;

			protected InspectionSectionListViewModel ViewModel {
				get { return PagerActivity.ViewModel; }
			}


			protected IEnumerable<GenericListView> Floors
			{
				get { return this.ViewModel.Floors; }
			}

			public PagerAdapter (AndroidX.Fragment.App.FragmentManager fm, MyWorksInspectionSectionList pagerActivity) : base (fm)
			{
				this.PagerActivity = pagerActivity;
			}

			public override int Count
			{
				// A null Floors list gives zero pages instead of throwing.
				get { return this.Floors != null ? this.Floors.Count () : 0; }
			}

			public override AndroidX.Fragment.App.Fragment GetItem (int position)
			{
				// The position is not used: every page is a fragment bound to the same activity
				// view model and the same detail layout, so pages differ only through view model
				// state such as the selected floor.
				return ViewPagerFragment.FragmentFactory(ViewModel, LayoutConstants.InspectionSectionDetailView);
			}

			/// <summary>
			/// Titles come from the floor names; a position outside 0..Count-1 yields an empty
			/// title.
			/// </summary>
			public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
			{
				var title = string.Empty;
				if (position >= 0 && position < Count)
				{
					title = PagerActivity.ViewModel.Floors.ElementAt(position).Name;
				}

				return new Java.Lang.String (title);
			}
		}
	}

	/// <summary>
	/// Apply-all-tasks screen with the menu button hidden; its content comes entirely from the
	/// layout and the base activity.
	/// </summary>
	[Activity (
        Label = "MyWorksInspectionTaskApplyAll",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class MyWorksInspectionTaskApplyAll : BaseInspectionFragmentActivity
	{
		public new InspectionApplyAllTasksViewModel ViewModel {
			get { return (InspectionApplyAllTasksViewModel) base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override string Title {
			get { return ViewModel.Title; }
		}

		protected override int LayoutResourceID {
			get { return LayoutConstants.InspectionTaskApplyAll; }
		}

		protected override bool ShowMenuButton
		{
			get { return false; }
		}
	}

    /// <summary>
    /// Task-detail screen; it also acts as the view model's attachment-delete listener.
    /// </summary>
    [Activity(
        Label = "MyWorksInspectionTaskDetail",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class MyWorksInspectionTaskDetail
        : BaseInspectionFragmentActivity, IAttachmentDeleteListener
    {
        public new InspectionTaskDetailViewModel ViewModel
        {
            get { return (InspectionTaskDetailViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override string Title
        {
            get { return ViewModel.Title; }
        }

        protected override int LayoutResourceID
        {
            get { return LayoutConstants.InspectionTaskDetail; }
        }

        private const int CameraRequestCode = 1;
        /// <summary>
        /// The limit check treats a total above ATTACHMENT_SIZE-1, that is five or more
        /// attachments, as full.
        /// </summary>
        private static int ATTACHMENT_SIZE = 5;
        private global::Android.Widget.ImageButton newAttachmentButton;
        private global::Android.Widget.LinearLayout attachmentImageContainer;


        private global::Android.Widget.TextView submitButton;
        private global::Android.Widget.TextView createWoButton;
        private bool submitButtonEnabled;
        private bool createWorkOrderEnabled;

        /// <summary>
        /// The buttons are looked up before the bindings are applied, because Apply pushes the
        /// current AllowEdit value into the setters below, which write straight to these views.
        /// </summary>
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            InitCheckbox();
            submitButton = FindViewById<global::Android.Widget.TextView>(Resource.Id.button_submit);
            createWoButton = FindViewById<global::Android.Widget.TextView>(Resource.Id.task_detail_createwo_btn);
            newAttachmentButton = FindViewById<global::Android.Widget.ImageButton>(Resource.Id.new_attachment_button);
            attachmentImageContainer = FindViewById<global::Android.Widget.LinearLayout>(Resource.Id.widget124);

            var set = this.CreateBindingSet<MyWorksInspectionTaskDetail, InspectionTaskDetailViewModel>();
            set.Bind()
                .For(v => v.SubmitButtonEnabled)
                .To(x => x.InspectionTask.AllowEdit);

            set.Bind()
                .For(v => v.CreateWorkOrderButtonEnabled)
                .To(x => x.InspectionTask.AllowEdit);
            set.Apply();
            this.ViewModel.attachmentDeleteListener = this;
        }

        /// <summary>
        /// The click handler is added on every resume and removed in OnPause, so it is never
        /// attached twice. The thumbnail rebuild is started without being awaited.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            newAttachmentButton.Click += NewAttachmentButtonClickedAsync;
            updateAttachedImageListAsync();
        }

        /// <summary>
        /// Builds a 48dp square image view with 2dp margins on all sides for the thumbnail strip.
        /// </summary>
        private global::Android.Widget.ImageView GetThumbImageViewInstance()
        {
            var imageView = new global::Android.Widget.ImageView(this);

            global::Android.Widget.LinearLayout.LayoutParams layoutParams =
                new global::Android.Widget.LinearLayout.LayoutParams(
                    GlobalHelper.DipToPixel(this, 48),
                    GlobalHelper.DipToPixel(this, 48)
                );
            layoutParams.SetMargins(
                GlobalHelper.DipToPixel(this, 2),
                GlobalHelper.DipToPixel(this, 2),
                GlobalHelper.DipToPixel(this, 2),
                GlobalHelper.DipToPixel(this, 2)
            );

            imageView.LayoutParameters = layoutParams;

            return imageView;
        }

        /// <summary>
        /// Clears the strip, sets the add button's visibility, then appends thumbnails for saved
        /// attachments followed by pending ones. Each thumbnail's Tag is its index in its own list,
        /// which the click handlers use to look the file name up again.
        /// </summary>
        private async Task updateAttachedImageListAsync()
        {
            attachmentImageContainer.RemoveAllViews();
            await this.ManageVisiblityOfAddAttachmentAsync();

            var savedAttachments = await ViewModel.getSavedAttachmentsIfExists();
            if (savedAttachments != null)
            {
                var localSavedAttachments = savedAttachments;
                if (localSavedAttachments.Count() > 0)
                {
                    for (int i = 0; i < localSavedAttachments.Count(); i++)
                    {
                        var thumbImageView = GetThumbImageViewInstance();
                        // The index refers to the list as returned by getSavedAttachmentsIfExists,
                        // which ViewSavedAttachmentAsync fetches again on click.
                        thumbImageView.Tag = i;
                        thumbImageView.Click += ViewSavedAttachmentAsync;
                        var mySavedImagePath = $"{Core.Constants.CacheDirectory}/{savedAttachments[i].FileName}";
                        using (var bitmap = ViewAttachedImage.DecodeSampledBitmapFromResource(
                        mySavedImagePath,
                        GlobalHelper.DipToPixel(this, 48),
                        GlobalHelper.DipToPixel(this, 48)))
                        {
                            global::Android.Graphics.Bitmap rotatedBitmap = null;
                            global::Android.Graphics.Matrix matrix = new global::Android.Graphics.Matrix();

                            // Rotates the thumbnail by the photo's recorded camera orientation so
                            // it appears upright.
                            matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation(mySavedImagePath));
                            try
                            {
                                rotatedBitmap = global::Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                                thumbImageView.SetImageBitmap(rotatedBitmap);
                            }
                            catch (Exception)
                            {
                                // If the rotated bitmap cannot be created, a bordered placeholder
                                // icon is shown instead, so one bad image does not stop the loop.
                                thumbImageView.SetImageResource(Resource.Drawable.OrangeAttachment);
                                thumbImageView.SetBackgroundResource(Resource.Drawable.ImageAttachmentBorder);
                            }

                            attachmentImageContainer.AddView(thumbImageView);
                        }
                    }
                }
            }

            var attachments = ViewModel.getAttachmentsIfExists();
            if (attachments != null)
            {
                // Nulls are removed first so the Tag indices match the compacted array that
                // ViewAttachmentAsync rebuilds the same way.
                attachments = RemoveNullElementsFromArray(attachments);
                if (attachments.Count() > 0)
                {
                    for (int i = 0; i < attachments.Count(); i++)
                    {
                        var thumbImageView = GetThumbImageViewInstance();
                        thumbImageView.Tag = i;
                        thumbImageView.Click += ViewAttachmentAsync;
                        var mySavedImagePath = $"{Core.Constants.CacheDirectory}/{attachments[i].FileName}";
                        using (global::Android.Graphics.Bitmap bitmap = ViewAttachedImage.DecodeSampledBitmapFromResource(
                         mySavedImagePath,
                         GlobalHelper.DipToPixel(this, 48),
                         GlobalHelper.DipToPixel(this, 48)))
                        {
                            global::Android.Graphics.Matrix matrix = new global::Android.Graphics.Matrix();
                            matrix.PostRotate(ViewAttachedImage.GetCameraPhotoOrientation(mySavedImagePath));

                            // Unlike the saved-attachment loop, a failure here is not caught and
                            // ends the rebuild.
                            global::Android.Graphics.Bitmap rotatedBitmap = global::Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                            thumbImageView.SetImageBitmap(rotatedBitmap);
                            attachmentImageContainer.AddView(thumbImageView);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception while resolving the tapped thumbnail, such as an index past the end after
        /// the list has shrunk, leads to a rebuild of the strip instead.
        /// </summary>
        private async void ViewAttachmentAsync(object sender, EventArgs e)
        {
            var img = sender as global::Android.Widget.ImageView;
            try
            {
                var attachments = RemoveNullElementsFromArray(ViewModel.getAttachmentsIfExists());
                ViewModel.OnViewPhoto((int)img.Tag, attachments[(int)img.Tag].FileName);
            }
            catch (Exception)
            {
                updateAttachedImageListAsync();
            }
        }

        private async void ViewSavedAttachmentAsync(object sender, EventArgs e)
        {
            var img = sender as global::Android.Widget.ImageView;
            try
            {
                var savedAttachments = await ViewModel.getSavedAttachmentsIfExists();
                ViewModel.OnViewSavedPhoto((int)img.Tag, savedAttachments[(int)img.Tag].FileName);
            }
            catch (Exception)
            {
                updateAttachedImageListAsync();
            }
        }

        /// <summary>
        /// Hides the add button once the limit is reached and shows it otherwise.
        /// </summary>
        private async Task ManageVisiblityOfAddAttachmentAsync()
        {
            if (await IsAttachmentLimitReachedAsync())
            {
                newAttachmentButton.Visibility = ViewStates.Gone;
            }
            else 
            {
                newAttachmentButton.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Counts saved attachments plus non-null pending ones. Example: 3 saved and 2 pending give
        /// 5, which is above 4, so the limit is reached. When there are no pending attachments,
        /// only the saved count is checked against the same bound.
        /// </summary>
        private async Task<bool> IsAttachmentLimitReachedAsync()
        {
            var count = await ViewModel.getSavedAttachmentsCountAsync();
            var attachments = ViewModel.getAttachmentsIfExists();
            if (
                attachments != null &&
                (RemoveNullElementsFromArray(attachments).Count() + count > ATTACHMENT_SIZE-1))
            {
                return true;
            }
            else if (count > ATTACHMENT_SIZE-1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null for null input, otherwise a new array holding the non-null elements in
        /// their original order; for example [a, null, b] becomes [a, b].
        /// </summary>
        private Mellatra.Employees.Api.Models.FileAttachment[] RemoveNullElementsFromArray(Mellatra.Employees.Api.Models.FileAttachment[] attachments)
        {
            if (attachments == null)
            {
                return null;
            }
            var tempAttachments = new List<Mellatra.Employees.Api.Models.FileAttachment>();
            for (var i = 0; i < attachments.Count(); i++)
            {
                if (attachments[i] != null)
                {
                    tempAttachments.Add(attachments[i]);
                }
            }
            var arrayAttachments = new Mellatra.Employees.Api.Models.FileAttachment[tempAttachments.Count()];
            for (var i = 0; i < arrayAttachments.Count(); i++)
            {
                arrayAttachments[i] = tempAttachments.ElementAt(i);
            }
            return arrayAttachments;
        }

        protected override void OnPause()
        {
            base.OnPause();
            newAttachmentButton.Click -= NewAttachmentButtonClickedAsync;
        }

        /// <summary>
        /// Checks the limit again at click time, because the button's visibility was set during the
        /// last rebuild.
        /// </summary>
        private async void NewAttachmentButtonClickedAsync(object sender, EventArgs e)
        {
            if(await IsAttachmentLimitReachedAsync())
            {
                return;
            }
            RequestCameraPermission();
        }

        /// <summary>
        /// Checks the limit once more because this can run after a permission dialog, when the
        /// count may have changed.
        /// </summary>
        private async Task SetAttachmentAsync()
        {
            if (!await IsAttachmentLimitReachedAsync())
            {
                ViewModel.SetAttachment.Execute(null);
            }  
        }

        /// <summary>
        /// From API 33 (Tiramisu) onward, image access needs ReadMediaImages instead of
        /// ReadExternalStorage. When the helper reports the permissions already granted, the
        /// attachment starts at once; otherwise the outcome arrives through
        /// OnRequestPermissionsResult.
        /// </summary>
        private void RequestCameraPermission()
        {
            var readExternalStoragePermission = global::Android.Manifest.Permission.ReadExternalStorage;
            if((int)global::Android.OS.Build.VERSION.SdkInt >= (int)global::Android.OS.BuildVersionCodes.Tiramisu)
            {
                readExternalStoragePermission = global::Android.Manifest.Permission.ReadMediaImages;
            }

            var result = UiHelper.RequestAppPermissions(this, 
                    new string[] { global::Android.Manifest.Permission.Camera, readExternalStoragePermission }, 
                    CameraRequestCode);

            if (result == global::Android.Content.PM.Permission.Granted)
            {
                SetAttachmentAsync();
            }           
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
            // All returns true for an empty array, so an empty result for the camera request code
            // counts as granted. Any other request code, or any denial, shows the permission
            // error.
            var cameraGranted = grantResults.All(p => p == global::Android.Content.PM.Permission.Granted);
            if (requestCode == CameraRequestCode && cameraGranted)
            {
                this.SetAttachmentAsync();
            }
            else
            {
                UiHelper.ShowPermissionsError(this, Core.AppGlobal.Resources.GetString("new_attachment_permission_error"));
            }
        }

        /// <summary>
        /// Binding targets: each setter stores the value and enables or disables the matching view.
        /// </summary>
        public bool SubmitButtonEnabled
        {
            get { return submitButtonEnabled; }
            set
            {
                submitButtonEnabled = value;
                submitButton.Enabled = value;
               
            }
        }
        /// <summary>
        /// Bound to the same AllowEdit value as SubmitButtonEnabled, so both buttons turn on and
        /// off together.
        /// </summary>
        public bool CreateWorkOrderButtonEnabled
        {
            get { return createWorkOrderEnabled; }
            set
            {
                createWorkOrderEnabled = value;
                createWoButton.Enabled = value;

            }
        }

        /// <summary>
        /// Offline status hides the button through Visibility, separately from the Enabled state
        /// set by the binding.
        /// </summary>
        protected override void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            base.OnNetworkStatusChanged(sender, args);

            // Hide create work order button if we are offline
            createWoButton.Visibility = args.isConnect ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Puts a state-based icon on the checkbox's right side: red when checked, dark gray while
        /// pressed, untinted otherwise.
        /// </summary>
        private void InitCheckbox()
        {
            global::Android.Widget.CheckBox checkBox = FindViewById<global::Android.Widget.CheckBox>(Resource.Id.checkBox1);

            // Attach drawable
            int[] checkedStateSet = new int[]
            { global::Android.Resource.Attribute.StateChecked };
            int[] uncheckedStateSet = new int[]
            { global::Android.Resource.Attribute.StatePressed };
            int[] defaultStateSet = new int[]
            { };

            var normalDrawable = this.Resources.GetDrawable(Resource.Drawable.OrangeAttachment);

            var redBitmapDrawable = GlobalHelper.GetTintedBitmapDrawable(normalDrawable, this.Resources, global::Android.Graphics.Color.Red);
            var grayBitmapDrawable = GlobalHelper.GetTintedBitmapDrawable(normalDrawable, this.Resources, global::Android.Graphics.Color.DarkGray);

            var states = new global::Android.Graphics.Drawables.StateListDrawable();

            // A StateListDrawable uses the first state set that matches, and the empty default set
            // matches every state, so it has to be added last.
            states.AddState(checkedStateSet, redBitmapDrawable);
            states.AddState(uncheckedStateSet, grayBitmapDrawable);
            states.AddState(defaultStateSet, normalDrawable);

            checkBox.SetCompoundDrawablesWithIntrinsicBounds(null, null, states, null);
        }

        /// <summary>
        /// After a deletion only the add button's visibility is refreshed; the thumbnails stay
        /// until the next rebuild.
        /// </summary>
        public void OnAttachmentDeletedAsync()
        {
            this.ManageVisiblityOfAddAttachmentAsync();
        }

        protected override bool ShowMenuButton => false;
    }

    /// <summary>
    /// Fragment that inflates whatever layout id it is given and binds it to the view model passed
    /// in.
    /// </summary>
    public class ViewPagerFragment : MvxFragment
    {
        public static ViewPagerFragment FragmentFactory(IMvxViewModel viewModel, int resourceId)
        {
            // Built through the IoC container and then configured with Init; it returns the same
            // instance.
            return Mvx.IocConstruct<ViewPagerFragment> ().Init(viewModel, resourceId);
        }

        public ViewPagerFragment Init(IMvxViewModel viewModel, int resourceId)
        {
            // The arguments bundle is left empty: ViewModel and ResourceId are set on the instance
            // and are not stored in it.
            this.Arguments = new Bundle ();
            ViewModel = viewModel;
            ResourceId = resourceId;
            return this;
        }

        public int ResourceId { get; private set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
        }
        
        public override global::Android.Views.View OnCreateView (global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container,
		                                                  Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);
            
            // Inflates ResourceId with MvvmCross binding against this fragment's view model, with
            // no parent view group, and returns that view instead of the base result.
            return Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate((Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContextOwner)this, ResourceId, (global::Android.Views.ViewGroup)null);
        }
    }
}
