/*
 * Base activity that wraps a subclass's layout in a SlideMenu drawer and routes menu selections to
 * other screens. Subclasses set contentLayout before OnCreate runs and may override
 * LoadMenuContent; the default list depends on user permissions and feature visibility checks. The
 * selection and header-button handlers are attached in OnResume and detached in OnPause. Back
 * closes an open drawer before leaving the screen, and the hardware Menu key toggles it. MenuItem
 * holds each entry's icon, label, action id and count.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Content;
using Mellatra.Core;
using Mellatra.Android.Activities.AssetTag;
using System.Linq;

namespace Mellatra.Android
{
	[Activity(Label = "ScreenMenu")]
	public class ScreenMenu : ScreenBase
	{
		protected SlideMenu subMenu;
		protected View subMenuBtn;
		/// <summary>
		/// Layout id placed inside the drawer's content area; it is read in OnCreate, so subclasses
		/// assign it before calling base.OnCreate.
		/// </summary>
		protected int contentLayout;
         
        protected List<MenuItem> menuContent = new List<MenuItem>();
        private static MenuItem[] defaultMenuItems = null;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
            subMenu = new SlideMenu();
            menuContent = LoadMenuContent();
            // The menu's generated root becomes the content view, so the header button lookup only
            // works after this call.
            SetContentView(subMenu.GenerateView(this, contentLayout, menuContent));
			subMenuBtn = FindViewById(Resource.Id.headerButton);
		}

		protected virtual List<MenuItem> LoadMenuContent()
		{
			return DefaultSubMenu().ToList();
		}

		public void EnableSubMenu(bool onOff)
		{
			subMenu.EnableSubMenu (onOff);
		}

		protected void SetDefaultMenuItem(int id)
		{
			// Ignored until OnCreate has created the menu.
			if (subMenu == null) { return; }
            subMenu.DefaultItemID = id;
		}

		public virtual void OnSubmenuClick(object sender, EventArgs e)
		{
			var menu = sender as MenuItem;
			// Choosing the entry for the current screen does nothing. Navigation cases finish this
			// activity before starting the next one, so the back stack does not grow.
			if(menu.textId == subMenu.DefaultItemID) { return; }
			switch (menu.textId) {
			case (int)SubmenuHelper.SUBMENU.LOGOUT:
				GlobalHelper.Logout (this);
				break;
			case (int)SubmenuHelper.SUBMENU.OVERVIEW:
				Type view = UiHelper.OverviewScreenToShow ();
				if (view != null) {
					Finish ();
					// The Overview type opens the manager work view; any other type is started
					// directly.
					if (view == typeof(Overview)) { //Manager View
						Overview.StartActivity (this, WorkType.Manager);
					} else {
						StartActivity (view);
					}
				}
				break;
			case (int)SubmenuHelper.SUBMENU.MY_WORK:
				Finish ();
				Overview.StartActivity (this, WorkType.Mine);
				break;
			case (int)SubmenuHelper.SUBMENU.CREATE:
				Type create = UiHelper.CreateScreenToShow ();
				if (create != null) {
					Finish ();
					StartActivity (create);
				}
				break;
			case (int)SubmenuHelper.SUBMENU.SEARCH:
				Finish ();
				StartActivity (typeof(SearchList));
				break;
			case (int)SubmenuHelper.SUBMENU.SCAN_CODE:
				Finish ();
                StartActivity(typeof(Activities.AssetTag.AssetScanActivity));
				break;
			case (int)SubmenuHelper.SUBMENU.HELP:
				Finish ();
				StartActivity (typeof(HomeDetail));
				break;
			default:
				break;
			}
		}

        private IEnumerable<MenuItem> DefaultSubMenu()
		{
          // Entries are added in a fixed order: Overview, My Work, Create, Search, Scan, then Help
          // and Log Out, which are always added. A user without portfolio access, with Create and
          // asset tags hidden, gets My Work, Help and Log Out.
          var list = new List<MenuItem>(5);
            if (AppGlobal.User.CanViewPortfolioData && VisibilityExtension.ShowOverviewTile())
            {
                list.Add(new MenuItem { imageId = Resource.Drawable.overview_item_logo,
                                     textId = (int)SubmenuHelper.SUBMENU.OVERVIEW,
                                     text = AppGlobal.Resources.GetString("Overview") });
            }
            list.Add(new MenuItem { 
				imageId = Resource.Drawable.logo,
				textId = (int)SubmenuHelper.SUBMENU.MY_WORK,
				text = AppGlobal.Resources.GetString("My_Work") });

            if (VisibilityExtension.ShowCreateTile())
            {
                list.Add(new MenuItem { textId = (int)SubmenuHelper.SUBMENU.CREATE,
                                     imageId = Resource.Drawable.btn_icon_create,
                                     text = AppGlobal.Resources.GetString("Create") });
            }
            if (AppGlobal.User.CanViewPortfolioData)
            {
                list.Add(new MenuItem { imageId = Resource.Drawable.btn_icon_search,
                                     textId = (int)SubmenuHelper.SUBMENU.SEARCH,
                                     text = AppGlobal.Resources.GetString("Search") });
            }
            if (VisibilityExtension.IsAssetTagVisible())
            {
                list.Add(new MenuItem { imageId = Resource.Drawable.btn_scan,
                                     textId = (int)SubmenuHelper.SUBMENU.SCAN_CODE,
                                     text = AppGlobal.Resources.GetString("Scan_code") });
            }
            list.AddRange (new[]{
                new MenuItem {
                    imageId = Resource.Drawable.help,
                    textId = (int)SubmenuHelper.SUBMENU.HELP,
                    text = AppGlobal.Resources.GetString ("customerSupportText")
                },
                new MenuItem {
                    imageId = Resource.Drawable.btn_icon_logout,
                    textId = (int)SubmenuHelper.SUBMENU.LOGOUT,
                    isStick = false,
                    text = AppGlobal.Resources.GetString ("Log_Out")
                }});
			return list.ToArray();
		}

        protected override void SetHeaderBackgroundColor(int cl, NetworkStatusChangedEventArgs connect= null)
		{
			base.SetHeaderBackgroundColor(cl, connect);
			// The header drawable also becomes the edge color that marks the selected menu entry.
			subMenu.defaultItemColor = cl;
		}

		protected override void OnResume()
		{
			base.OnResume();
			subMenu.RefreshMenuView();
			// Subscribed here and removed in OnPause, so each resume has exactly one subscription.
			subMenu.MenuItemSelected += OnSubmenuClick;
			subMenuBtn.Click += subMenu.OnOpenMenu;
		}

		protected override void OnPause()
		{
			base.OnPause();
			subMenu.MenuItemSelected -= OnSubmenuClick;
			subMenuBtn.Click -= subMenu.OnOpenMenu;
		}

		protected bool CanClose()
		{
			return subMenu.CloseMenu();
		}

		public override void OnBackPressed()
		{
			// CloseMenu returns true only when it closed an open drawer; in that case Back goes no
			// further.
			if (!CanClose()) { //if the menu is closed, close the screen  
				base.OnBackPressed();
			}
		}

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // The hardware Menu key acts like a tap on the header button, toggling the drawer.
            if (e.Action == KeyEventActions.Up && keyCode == Keycode.Menu)
            {
                subMenuBtn.PerformClick();
                return true;
            }
            return base.OnKeyUp(keyCode, e);
        }
	}

	public class MenuItem
	{
		public int id{ get; set; }

		public int imageId{ get; set; }

		/// <summary>
		/// Action id matched in OnSubmenuClick and against DefaultItemID, not a string resource id.
		/// </summary>
		public int textId{ get; set; }

		public string text{ get; set; }

		public int colorId{ get; set; }

		/// <summary>
		/// -1 means no count badge; SlideMenu shows a badge for values of 0 or more.
		/// </summary>
		public int objCount = -1;

		/// <summary>
		/// Whether selecting this entry moves the selected highlight to it.
		/// </summary>
		public bool isStick = true;
	}
}
