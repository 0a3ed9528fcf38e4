/*
 * Confirmation screen with no title bar that, only while in the foreground, listens for
 * ExitMessage, which closes it and opens Home. The subscription made in OnResume is removed in
 * OnPause.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Mellatra.Core.Message;
using Mellatra.Core.ViewModels.Inspection.Create;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Droid.Views;

namespace Mellatra.Android.Activities.Inspections.Create
{
    [Activity(Label = "CreateConfirmation", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateConfirmation : MvxActivity
    {
        private IMvxMessenger? messenger = null;

        protected IMvxMessenger Messenger
        {
            get { messenger ??= Mvx.Resolve<IMvxMessenger>(); return messenger; }
        }


        /// <summary>
        /// Set in OnResume and cleared in OnPause, so a pause with no active subscription skips the
        /// unsubscribe.
        /// </summary>
        protected MvxSubscriptionToken? exitToken;

        public new CreateConfirmationViewModel ViewModel
        {
            get { return (CreateConfirmationViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }


        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Must come before SetContentView, because Android accepts window features only before
            // content is set.
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            this.SetContentView(Resource.Layout.CreateConfirmation);

        }

        protected override void OnResume()
        {
            base.OnResume();
            exitToken = Messenger.SubscribeOnMainThread<ExitMessage>(OnExit);
        }

        protected override void OnPause()
        {
            if (exitToken != null)
            {
                Messenger.Unsubscribe<ExitMessage>(exitToken);
                exitToken = null;
            }
            base.OnPause();
        }

        protected virtual void OnExit(ExitMessage msg)
        {
            // Finishing takes this screen off the back stack as Home starts.
            Finish();
            StartActivity(typeof(Home));
        }
    }

}
