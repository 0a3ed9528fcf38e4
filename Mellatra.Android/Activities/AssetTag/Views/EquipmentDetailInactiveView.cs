/*
 * Wraps the "Inactive" banner of an equipment screen. The constructor finds the banner in the
 * activity's layout and sets its localized text, and ShowView shows or hides it.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Mellatra.Core;

namespace Mellatra.Android.Activities.AssetTag.Views
{
    class EquipmentDetailInactiveView
    {
        private readonly Context mContext;
        private TextView inActiveText;
        private LinearLayout inActiveLayout;

        public EquipmentDetailInactiveView(Context context)
        {
            mContext = context;
            initViews();
        }

        private void initViews()
        {
            inActiveText = ((Activity)mContext).FindViewById<TextView>(Resource.Id.inactive_title);
            inActiveLayout = ((Activity)mContext).FindViewById<LinearLayout>(Resource.Id.inactive_layout);
            inActiveText.Text = AppGlobal.Resources.GetString("Inactive");
        }

        /// <summary>
        /// Uses Gone rather than Invisible, so the hidden banner takes up no space in the layout.
        /// </summary>
        public void ShowView(bool show)
        {
            if (show)
            {
                inActiveLayout.Visibility = ViewStates.Visible;
            }
            else
            {
                inActiveLayout.Visibility = ViewStates.Gone;
            }
        }
    }
}
