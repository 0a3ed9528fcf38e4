/*
 * Inspection-creation screen on the shared inspection base that supplies a localized title and its
 * layout. Besides the base bar recoloring, it shows an offline warning when the network drops.
 */
using Android.App;
using Android.Content.PM;
using Mellatra.Core;
using Mellatra.Core.ViewModels.Inspection.Create;

namespace Mellatra.Android.Activities.Inspections.Create
{
    [Activity(Label = "Create Inspection", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateOnDemandInspection : BaseInspectionFragmentActivity
    {

        public new OnDemandInspectionViewModel ViewModel
        {
            get { return (OnDemandInspectionViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override string Title
        {
            get { return this["CREATE_INSPECTION"]; }
        }

        protected override int LayoutResourceID
        {
            get { return Resource.Layout.CreateOnDemandInspection; }
        }

        protected override void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs args)
        {
            base.OnNetworkStatusChanged(sender, args);
            // Only a lost connection triggers the warning; on reconnect the base handler just
            // restores the bar color.
            if (!args.isConnect)
            {
                UiHelper.NotifyOffline(this, AppGlobal.Resources.GetString("no_internet_create_inspection_warning"));
            }
        }
    }

}
