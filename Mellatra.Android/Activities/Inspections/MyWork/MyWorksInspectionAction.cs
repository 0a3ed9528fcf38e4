/*
 * Inspection action screen with no back button and no sliding menu, whose title comes from its
 * view model. On top of the base lifecycle, it finds the employee picker once the layout is set
 * and, while resumed, listens for GeneralMessage. Each such message points the picker at the
 * current inspection's property and at the property inspection module.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Mellatra.Android.Activities.Controller;
using Mellatra.Core;
using Mellatra.Core.Message;
using Mellatra.Core.ViewModels.Inspection.MyWorks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Android.Activities.Inspections.MyWork
{
    [Activity(Label = "My Inspecitons Actions", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop)]
    public class MyWorksInspectionAction : BaseInspectionFragmentActivity
    {
        public new InspectionActionViewModel ViewModel
        {
            get { return (InspectionActionViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override string Title
        {
            get
            {
                return this.ViewModel.Title;
            }
        }

        protected override int LayoutResourceID => Resource.Layout.MyWorksInspectionAction;

        /// <summary>
        /// Turns off the base sliding menu, so rightMenu is never created for this screen.
        /// </summary>
        protected override bool ShowMenuButton => false;

        protected override bool ShowBackButton => false;

        private EmployeePickerButton employeePicker;

        private MvxSubscriptionToken generalMessageToken;

        /// <summary>
        /// Separate from the base class's messenger field; the new Messenger property reads this
        /// field, so the GeneralMessage subscription goes through it while the base subscriptions
        /// use the base property.
        /// </summary>
        private IMvxMessenger messenger;

        protected new IMvxMessenger Messenger
        {
            get { messenger ??= Mvx.Resolve<IMvxMessenger>(); return messenger; }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Runs after base.OnViewModelSet has called SetContentView, so the button is already
            // in the view tree.
            employeePicker = this.FindViewById<EmployeePickerButton>(Resource.Id.employeeBtn);
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.generalMessageToken = this.Messenger.SubscribeOnMainThread<GeneralMessage>(OnGeneralMessage);
        }
        protected override void OnPause()
        {
            // Base pause runs first here, the reverse of the order used in OnResume.
            base.OnPause();
            if (this.generalMessageToken != null)
            {
                this.Messenger.Unsubscribe<GeneralMessage>(this.generalMessageToken);
                this.generalMessageToken = null;
            }
        }
        private void OnGeneralMessage(GeneralMessage msg)
        {
            this.employeePicker.PropertyId = this.ViewModel.Inspection.PropertyID;
            this.employeePicker.Module = Module.PropertyInspection;
        }
    }
}
