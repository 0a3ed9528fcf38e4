/*
 * Side menu of the home screen, which builds its entries and dispatches their clicks.
 * LoadMenuContent supplies the entries from DefaultSubMenu. OnSubmenuClick maps each entry's
 * textId back to an action: 100 opens HomeDetail, 101 opens the geo dispatch settings and 102 logs
 * out. Other ids fall through to the ScreenMenu base handler.
 */
using Android.App;
using Android.Content;

using Mellatra.Core;
using Mellatra.SharedLib;

using System;
using System.Collections.Generic;

namespace Mellatra.Android
{
    [Activity(Label = "HomeMenu")]
    public class HomeMenu : ScreenMenu
    {
        public override void OnSubmenuClick(object sender, EventArgs e)
        {
            var item = sender as MenuItem;
            // A click on the item whose id equals subMenu.DefaultItemID is ignored, even if that
            // id is one of the cases below.
            if (item.textId == subMenu.DefaultItemID)
                return;
            
            switch (item.textId)
            {
                case 101:
                    StartActivity(typeof(GeoDispatchSettingsActivity));
                    break;
                case 100:
                    StartActivity(typeof(HomeDetail));
                    break;
                case 102:
                    GlobalHelper.Logout(this);
                    break;
                default:
                    base.OnSubmenuClick(sender, e);
                    break;
            }
        }

        /// <summary>
        /// The textId values act as command ids and must match the cases in OnSubmenuClick. The
        /// capacity of four is only an initial size: the list holds two or three entries.
        /// </summary>
        List<MenuItem> DefaultSubMenu()
        {
            var list = new List<MenuItem>(4);
            list.Add(new MenuItem()
            {
                imageId = Resource.Drawable.ic_phone,
                textId = 100,
                text = Mellatra.Core.AppGlobal.Resources.GetString("customerSupportText")
            });

			// The geo dispatch entry, and so id 101, is offered only when the feature is
			// available.
			if (AppGlobal.SysServices.GeoDispatchService.FeatureAvailable)
			{
				list.Add(new MenuItem()
				{
					imageId = Resource.Drawable.ic_map_marker,
					textId = 101,
					text = Mellatra.Core.AppGlobal.Resources.GetString("geo_dispatch_settings")
				});
			}

            list.Add(new MenuItem()
            {
                imageId = Resource.Drawable.ic_exit_to_app,
                textId = 102,
                isStick = false,
                text = Mellatra.Core.AppGlobal.Resources.GetString("Log_Out")
            });

            return list;
        }

        protected override List<MenuItem> LoadMenuContent()
        {
            return DefaultSubMenu();
        }

        public override void OnBackPressed()
        {
            // Finishes this activity before the base back-press handling runs.
            Finish();
            base.OnBackPressed();
        }
    }
}
