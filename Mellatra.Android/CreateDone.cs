/*
 * Shows the confirmation screen after an item has been created and lets the user create another
 * one, go home, or simply close. The two static factories build the launching Intent, storing the
 * module as an int extra and, for the equipment-detail path, a boolean flag. OnCreate reads both
 * extras back, switches the visible buttons with SetScreenForEquipDetailRedirection, fills the
 * texts from AppGlobal.Resources and wires the click handlers. The stored module decides whether
 * "yes" and the back key open CreateOnDemandWo or Create.
 */
using System;
using System.Globalization;
using Android.App;
using Mellatra.Android.Activities.Create;
using Mellatra.Core;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

namespace Mellatra.Android
{
    [Activity(Label = "CreateDone", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreateDone : ScreenBase
    {
        private bool isFromEquipDetailScreen;
        /// <summary>
        /// Holds the default only until OnCreate overwrites it from the Intent. A missing extra is
        /// read as 0 and cast to Module.
        /// </summary>
        private Module module = Core.Module.MaintenanceRequest;
        public static Intent CreateWoDoneIntent(Context context, Module module)
        {
            Intent intent = new Intent(context, typeof(CreateDone));
            intent.PutExtra("module", (int)module);
            return intent;
        }

        public static Intent CreateWoDoneIntentFromEquipmentDetail(Context context, Module module)
        {
            Intent intent = new Intent(context, typeof(CreateDone));
            intent.PutExtra("module", (int)module);
            intent.PutExtra(Android.Activities.AssetTag.EquipmentDetailActivity.INTENT_KEY_EQUIP_DETAIL_TO_DONE, true);
            return intent;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CreateDone);

            // The extras must be read before the visibility switch below, because the button
            // layout depends on the equipment-detail flag.
            module = (Module)Intent.GetIntExtra("module", 0);
            isFromEquipDetailScreen = Intent.GetBooleanExtra(Android.Activities.AssetTag.EquipmentDetailActivity.INTENT_KEY_EQUIP_DETAIL_TO_DONE, false);

            SetScreenForEquipDetailRedirection(isFromEquipDetailScreen);

            // The resource text carries a literal backslash-n sequence, which is turned into a
            // real line break here.
            FindViewById<TextView>(Resource.Id.txtTitle1).Text = AppGlobal.Resources.GetString("create_done_title1", CultureInfo.CurrentCulture).Replace(@"\n", System.Environment.NewLine);
            FindViewById<TextView>(Resource.Id.txtTitle2).Text = AppGlobal.Resources.GetString("create_done_title2");
            FindViewById<TextView>(Resource.Id.btn_no).Text = AppGlobal.Resources.GetString("No");
            FindViewById<TextView>(Resource.Id.btn_yes).Text = AppGlobal.Resources.GetString("Yes");
            FindViewById<TextView>(Resource.Id.btn_ok).Text = AppGlobal.Resources.GetString("OK");

            FindViewById<TextView>(Resource.Id.btn_yes).Click +=
                delegate {
                    // Finishing first takes this screen off the back stack, so pressing back on
                    // the next screen does not return here.
                    Finish();
                    if (module == Module.WorkOrder)
                    {
                        StartActivity(typeof(CreateOnDemandWo));
                    }
                    else
                    {
                        StartActivity(typeof(Create));
                    }
                };

            FindViewById<TextView>(Resource.Id.btn_no).Click +=
                delegate {
                    Finish();

                    StartActivity(typeof(Home));
                };

            FindViewById<TextView>(Resource.Id.btn_ok).Click +=
                delegate {
                    Finish();
                };

        }

        /// <summary>
        /// When doSet is true, only OK is shown; otherwise yes/no are shown and OK is hidden. The
        /// second title is made Invisible rather than Gone, so it keeps its space in the layout.
        /// </summary>
        private void SetScreenForEquipDetailRedirection(bool doSet)
        {
            if (doSet)
            {
                FindViewById<TextView>(Resource.Id.btn_no).Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.btn_yes).Visibility = ViewStates.Gone;
                FindViewById<TextView>(Resource.Id.txtTitle2).Visibility = ViewStates.Invisible;
                FindViewById<TextView>(Resource.Id.btn_ok).Visibility = ViewStates.Visible;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.btn_no).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.btn_yes).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.txtTitle2).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.btn_ok).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Back behaves like the "yes" button and does not call the base handler: WorkOrder opens
        /// CreateOnDemandWo, and every other module opens Create.
        /// </summary>
        public override void OnBackPressed()
        {
            Finish();
            if (module == Core.Module.WorkOrder)
            {
                StartActivity(typeof(CreateOnDemandWo));
            }
            else
            {
                StartActivity(typeof(Create));
            }
        }




    }
}
