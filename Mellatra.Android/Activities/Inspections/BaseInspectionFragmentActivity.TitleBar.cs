using Mellatra.Android.Activities;
using Mellatra.Core;

namespace Mellatra.Android.Activities.Inspections
{
    public abstract partial class BaseInspectionFragmentActivity
    {
        /// <summary>
        /// The title bar of the layout: the screen's title and colour (the offline colour while offline) and,
        /// when the screen has a menu, the button that opens the sliding menu.
        /// </summary>
        protected virtual void SetupTitleBar()
        {
            actionBar = FindViewById<LegacyBar.Library.Bar.LegacyBar>(Resource.Id.actionbar);
            actionBar.Title = Title;
            // The colour is chosen once, at setup: while AppGlobal.IsOnline() is false,
            // no_connection replaces TitleBarColor.
            actionBar.BackgroundColorRaw = AppGlobal.IsOnline() ? TitleBarColor : Resource.Color.no_connection;
            // Screens that return false get no menu action.
            if (ShowMenuButton)
                menuAction = new TitleBarAction(Resource.Drawable.Peltatix_global_btn_submenu_001, OnMenuPressed);
        }
    }
}
