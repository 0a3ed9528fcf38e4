/*
 * Drives a two-button tab bar inside an existing activity layout. The context must be an Activity
 * that implements IListenTabSelection. The constructor casts it and looks up both buttons, so the
 * layout must already be set. A click or a SelectPage call marks one button as selected, clears
 * the other and notifies the listener.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using View = Android.Views.View;

namespace Mellatra.Android.Activities.AssetTag.Views
{
    public class BiTabControl
    {
        private readonly Context mContext;
        private readonly IListenTabSelection listenTabSelection;

        private Button page1Button;
        private Button page2Button;

        public BiTabControl(Context context)
        {
            mContext = context;
            // Throws InvalidCastException if the context doesn't implement IListenTabSelection.
            listenTabSelection = (IListenTabSelection)mContext;
            initViews();
        }

        private void initViews()
        {
            page1Button = ((Activity)mContext).FindViewById<Button>(Resource.Id.page1_button);
            page1Button.Click += OnPage1Selected;
            page2Button = ((Activity)mContext).FindViewById<Button>(Resource.Id.page2_button);
            page2Button.Click += OnPage2Selected;
        }

        private void OnPage2Selected(object sender, System.EventArgs e)
        {
            SelectPage2();
        }

        private void OnPage1Selected(object sender, System.EventArgs e)
        {
            SelectPage1();
        }

        public void SetPage1Title(string title)
        {
            page1Button.Text = title;
        }

        public void SetPage2Title(string title)
        {
            page2Button.Text = title;
        }

        /// <summary>
        /// Selected drives state-based drawables. The listener is notified even when page 1 was
        /// already selected.
        /// </summary>
        public void SelectPage1()
        {
            page1Button.Selected = true;
            page2Button.Selected = false;
            listenTabSelection.OnSelectedPage1();
        }

        public void SelectPage2()
        {
            page1Button.Selected = false;
            page2Button.Selected = true;
            listenTabSelection.OnSelectedPage2();
        }


        /// <summary>
        /// Returns false only when both buttons are null; finding one button is enough.
        /// </summary>
        bool isViewsAvailable()
        {
            if (page1Button == null && page2Button == null)
            {
                return false;
            }

            return true;
        }
    }
}
