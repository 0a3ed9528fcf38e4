/*
 * Builds a sliding side menu around an activity's layout and animates it open and closed.
 * GenerateView places the content inside a frame (moveView) stacked over a menu panel in one
 * RelativeLayout, and BuildMenu fills the panel with a fixed Home row followed by one row per
 * MenuItem. OnOpenMenu flips curx between 1 (closed) and -1 (open), toggles the shadow and the
 * click-catching mask, and starts DoSlide, which moves moveView's left margin in steps from a
 * background thread. Row clicks close the menu and either return to Home or raise MenuItemSelected
 * with the chosen item; when defaultItemColor is set, the default entry is marked with a colored
 * edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mellatra.Core;

namespace Mellatra.Android
{
	public class SlideMenu
	{
		Activity _root;
		RelativeLayout moveView, rootView, homeBtn;
        LinearLayout menuContent;
        LinearLayout mask;
		View menu;
		ImageView shadow;
		/// <summary>
		/// 1 when closed, -1 when open; it is also the sign of each animation step.
		/// </summary>
		int curx = 1;
		/// <summary>
		/// max is the 80dp strip of content left visible when open and the menu's left margin; step
		/// is the 10dp move per frame.
		/// </summary>
		int max, step;
		/// <summary>
		/// True while a slide runs; clicks and toggles are ignored until DoSlide reports
		/// completion.
		/// </summary>
		public bool isAnimate = false;

		List<MenuItem> menuItemList;
		public event EventHandler MenuItemSelected;

        public int defaultItemColor = -1;
		bool showSubMenu = true;
        int defaultItem = -1;

		public SlideMenu()
		{
		}

		public View GenerateView(ScreenMenu act, int MainViewID, List<MenuItem> mi)
		{
			menuItemList = mi;
			max = GlobalHelper.DipToPixel(act, 80);
			step = GlobalHelper.DipToPixel(act, 10);
			_root = act;
			// A second call returns the existing tree; only the item list, sizes and activity are
			// updated.
			if (rootView != null) { return rootView; }

			rootView = new RelativeLayout(_root);
			RelativeLayout.LayoutParams relativeParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			rootView.LayoutParameters = relativeParams;


			// Prepare the View for the animation
			moveView = (RelativeLayout)_root.LayoutInflater.Inflate(Resource.Layout.overview, null, false);
			// attachToRoot true puts the caller's layout inside the main_content container.
			_root.LayoutInflater.Inflate(MainViewID, moveView.FindViewById<LinearLayout>(Resource.Id.main_content), true);
			shadow = moveView.FindViewById<ImageView>(Resource.Id.menuShadow);
			shadow.Visibility = ViewStates.Gone;
			mask = moveView.FindViewById<LinearLayout>(Resource.Id.mask);
			mask.Visibility = ViewStates.Gone;

			// Prepare the View for the sliding menu
			menu = _root.LayoutInflater.Inflate(Resource.Layout.home, rootView, false);

			RelativeLayout.LayoutParams menuParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			// The panel starts 80dp from the left, under the part of moveView that slides away.
			menuParams.LeftMargin = max;

			BuildMenu();
            // Rows stay hidden until the menu opens.
            menuContent.Visibility = ViewStates.Gone;
			rootView.AddView(menu);
			// Added after the menu, so moveView draws on top and covers it while closed.
			rootView.AddView(moveView);
			// Add the menu and the View in the screen
			menu.LayoutParameters = menuParams;
			return rootView;
		}

		#region Public method like open/close menu
		public bool CloseMenu()
		{
			// Acts only when open; passing mask as sender makes OnOpenMenu close the menu.
			if (curx != -1) { return false; }
			OnOpenMenu(mask, null);
			return true;
		}
		#endregion
		public void Dispose()
		{
            moveView.Dispose();
            rootView.Dispose();
            homeBtn.Dispose();
            menuContent.Dispose();
            mask.Dispose();
            menu.Dispose();
            shadow.Dispose();
		}
		#region Build menu and add new item
		public void RefreshMenuView()
		{
			if (menu == null) { return; }
            // Makes the rows visible and invalidates them, then restores the previous visibility.
            ViewStates mContent = this.menuContent.Visibility;
            this.menuContent.Visibility = ViewStates.Visible;
            this.menuContent.Invalidate();
            this.menuContent.Visibility = mContent;
		}

		public void HideMenuItem(int id, bool isMenuId)
		{
			// Row view ids are list positions, so a MenuItem.id is first converted to its index.
			if (isMenuId) { id = FindPositionByMenuId(id); }
            menu.FindViewById(id).Visibility = ViewStates.Gone;
		}

		public void ShowMenuItem(int id, bool isMenuId)
		{
			if (isMenuId) { id = FindPositionByMenuId(id); }
            menu.FindViewById(id).Visibility = ViewStates.Visible;
		}

        public void ToggleMenuItem(int id,bool show, bool isMenuId = true)
        {
            if (isMenuId) { id = FindPositionByMenuId(id); }
            menu.FindViewById(id).Visibility = UiHelper.ToVisibility(show, true);
        }

		Int32 FindPositionByMenuId(int id)
		{
			for (int i = 0; i < menuItemList.Count; i++) {
				if (menuItemList[i].id == id) { return i; }
			}
			// -1 when no item has that id.
			return -1;
		}

		public int AddItem(MenuItem mi)
		{
            // Returns 0 before the view is built; otherwise the new item's index, which is also
            // its row view id.
            if (menuContent == null) { return 0; }
			menuItemList.Add(mi);
			SetItem(mi, menuItemList.Count - 1);
			return menuItemList.Count - 1;
		}


		public void EnableSubMenu(bool onOff)
		{
			showSubMenu = onOff;
		}
		#endregion

		#region IMPLEMENT MENU BEHAVIOR
		void BuildMenu()
		{
            menuContent = (LinearLayout)menu.FindViewById(Resource.Id.mainmenu);
            homeBtn = (RelativeLayout)menuContent.FindViewById(Resource.Id.men_home);
			// The Home row reuses an existing view, with view id 0, no badge and action id 0.
			SetMenuItem(homeBtn, Resource.Drawable.home, AppGlobal.Resources.GetString("Home"), -1, -1, 0);

			int index = 0;
			foreach (var mn in menuItemList) {
				SetItem(mn, index);
				index++;
			}
		}

		void SetItem(MenuItem mi, int id)
		{
            // imageId 0 makes a section title instead of a row; -1 makes a row without an icon.
            if (mi.imageId == 0)
			{
				SetMenuTitle(mi);
				return;
			}
            else if (mi.imageId == -1)
			{
                SetMenuItem(null, -1, mi.text, id, -1, mi.textId);
				return;
			}
			SetMenuItem(null, mi.imageId, mi.text, id, mi.objCount, mi.textId);
		}

		void SetMenuItem(ViewGroup item, int img, string text, int id, int obj, int txtId)
		{
			bool addNew = false;
			if (item == null)
			{
				addNew = true;
                item = (RelativeLayout)_root.LayoutInflater.Inflate(Resource.Layout.menu_item, menuContent, false);
				// The badge is shown, starting at "0", for counts of 0 or more.
				if (obj > -1)
				{
					item.FindViewById(Resource.Id.menu_number_count).Visibility = ViewStates.Visible;
					item.FindViewById<TextView>(Resource.Id.menu_number_count).Text = "0";
					item.FindViewById<TextView>(Resource.Id.menu_number_count).ContentDescription = text + "Count";
				}
			}
            if (img == -1)
			{
				item.FindViewById<ImageView>(Resource.Id.menu_item_icon).Visibility = ViewStates.Gone;
                // Padding on the text takes the place of the hidden icon.
                item.FindViewById<TextView>(Resource.Id.menu_item_text).SetPadding(35, 0, 0, 0);
			}

            item.FindViewById<ImageView>(Resource.Id.menu_item_icon).SetImageResource(img);
            item.FindViewById<TextView>(Resource.Id.menu_item_text).Text = text;
			item.GetChildAt(0).SetBackgroundResource(Resource.Drawable.menu_item_bkg);

			item.Click += OnGoHomeClick;
            // The list index becomes the view id; OnGoHomeClick reads it back to find the
            // MenuItem.
            item.Id = id;
            if (addNew)
			{
                menuContent.AddView(item);
				// Marks the new row when its action id matches the current default.
				if (defaultItem == txtId) { ShowSelectedItem(item); }
				item.Dispose();
			}
		}

		public int DefaultItemID {
			get {
				return defaultItem;
			}
			// Clears the edge mark from the previous default row; the new one is marked the next
			// time the menu opens.
			set {
                if (defaultItem != -1)
				{
					HideSelectedItem(defaultItem);
				}
				defaultItem = value;
			}
		}

		void ShowSelectedItem(View item)
		{
            // Without a color, no edge is drawn.
            if (defaultItemColor == -1) { return; }//do not need card color
            View card = item.FindViewById(Resource.Id.iconedge);
			card.Visibility = ViewStates.Visible;
            card.SetBackgroundResource(defaultItemColor);
			card.Dispose();
		}

		void ShowSelectedItem(int id)
		{
			var viewItem = GetViewItem(id);
			if (viewItem == null) { return; }
			ShowSelectedItem(viewItem);
		}

		void HideSelectedItem(int id = -2)
		{
            // -2 stands for the current default.
            if (id == -2) { id = defaultItem; }
			View viewItem = GetViewItem(id);
			if (viewItem == null) { return; }
            View card = viewItem.FindViewById(Resource.Id.iconedge);
            card.Visibility = ViewStates.Gone;
			card.Dispose();
		}

		View GetViewItem(int id)
		{
            // Looks up by action id; list index i maps to child i + 2, offsetting for the two
            // children that precede the item rows.
            if (id == -1 || defaultItemColor == -1) { return null; }
			for (int i = 0; i < menuItemList.Count; i++) {
				if (menuItemList[i].textId == id) {
                    if (i >= menuContent.ChildCount)
					{
						return null;
					}
                    return menuContent.GetChildAt(i + 2);
				}
			}
            return null;
		}

		void SetMenuTitle(MenuItem mn)
		{
			View v = _root.LayoutInflater.Inflate(Resource.Layout.submenu_title, null, false);
			TextView mt = v.FindViewById<TextView>(Resource.Id.submenu_title);
			mt.Text = mn.text;

            if (mn.colorId != 0)
			{
				mt.SetBackgroundResource(mn.colorId);
			}
			View img;
			// Hides the test23 image of the last child, or item9999 while only the two leading
			// children exist, before the title is appended.
			if (menuContent.ChildCount > 2) {
                img = menuContent.GetChildAt(menuContent.ChildCount - 1).FindViewById<ImageView>(Resource.Id.test23);
			} else {
                img = menuContent.FindViewById<ImageView>(Resource.Id.item9999);
			}
			if (img != null) {
				img.Visibility = ViewStates.Gone;
				img.Dispose();
			}
			menuContent.AddView(v);
			v.Dispose();
		}
		#endregion

		#region ENABLE/DISABLE EVENT - CHANGE NUMBER COUNT DISPLAY
		void OnGoHomeClick(object sender, EventArgs e)
		{
			// Clicks are ignored while the menu is closed or sliding.
			if (curx == 1 || isAnimate) { return; }

			((View)sender).SetBackgroundColor(Color.ParseColor("#BFECFF"));

			// Closes the menu before navigating.
			OnOpenMenu(sender, null);
			if (sender == homeBtn) {
				Intent home = new Intent(_root, typeof(Home));
				// ClearTop returns to an existing Home instance and finishes the activities above
				// it.
				home.SetFlags(ActivityFlags.ClearTop);
				_root.StartActivity(home);
			} else {
				System.Threading.Thread.Sleep(100);
                // The sender's view id is the list index set in SetMenuItem.
                MenuItem var = (MenuItem)menuItemList[((View)sender).Id];
				MenuItemSelected(var, e);

                // Non-sticky items, or a menu without a default, leave the highlight where it is.
                if (defaultItem != -1 && var.isStick)
				{
					HideSelectedItem(defaultItem);
					defaultItem = var.textId;
				}
			}
		}
		public void UpdateCount(int menuID, int count)
		{
			var position = FindPositionByMenuId(menuID);

            if (position < 0) { return; }

			menuItemList[position].objCount = count;
			// Finds the row through its position-based view id.
			TextView tv = menu.FindViewById(position).FindViewById<TextView>(Resource.Id.menu_number_count);
			tv.Visibility = ViewStates.Visible;
			tv.ContentDescription = menuID.ToString() + "Count";
			tv.Text = count.ToString();
		}

		public void UpdateMenuItemObjCount(int id, int count)
		{
			// Here id is a list index, not MenuItem.id; indexes past the end are ignored.
			if (id >= menuItemList.Count) { return; }
			menuItemList[id].objCount = count;
		}

		public void UpdateNumberCountDisplay(bool isForce = false)
		{
			// Skips updates while the menu is open unless forced.
			if (curx == -1 && !isForce) { return; }
			for (int i = 0; i < menuItemList.Count; i++) {
				MenuItem mn = menuItemList[i];
				// Counts of 0 or below leave the badge text unchanged.
				if (mn.objCount > 0) {
                    menuContent.GetChildAt(i + 2).FindViewById<TextView>(Resource.Id.menu_number_count).Text = mn.objCount.ToString();
				}
			}
		}
		#endregion
		#region MENU ANIMATION
		public void OnOpenMenu(object sender, EventArgs e)
		{
			if (sender == null || !showSubMenu || isAnimate) { return; }

			isAnimate = true;
            // Closed (1) becomes -1 and opens; open (-1) becomes 1 and closes.
            curx *= -1;

			if (curx == -1)
			{
				ShowSelectedItem(defaultItem);
				shadow.Visibility = ViewStates.Visible;
				mask.Visibility = ViewStates.Visible;
                menuContent.Visibility = ViewStates.Visible;
				// The mask covers the content while open, so tapping it closes the menu.
				mask.Click += OnOpenMenu;
				GlobalHelper.HideKeyboard(_root);
			}
			else
			{
				shadow.Visibility = ViewStates.Gone;
				mask.Visibility = ViewStates.Gone;
                menuContent.Visibility = ViewStates.Gone;
				mask.Click -= OnOpenMenu;
			}

			if (sender == mask)
			{
				mask.RequestDisallowInterceptTouchEvent(true);
			}

			var slide = new DoSlide();
			// DoSlide returns false, which clears isAnimate once the slide finishes.
			slide.Done = r => { isAnimate = r; };
			// Values are wrapped as Java objects for AsyncTask, in the order listed on DoSlide.
			slide.Execute(new Java.Lang.Object[] { moveView, menu, curx, max, step, _root });
		}
		#endregion
	}

	/// <summary>
	/// Do slide.
	/// Value[0] = View -> moveView
	/// Value[1] = View -> menu
	/// Value[2] = Integer -> curx
	/// Value[3] = Integer -> max
	/// Value[4] = Integer -> step
	/// Value[5] = Activity -> root
	/// </summary>
	class DoSlide : AsyncTask
	{
		/// <summary>
		/// Called with the task result after the slide has finished.
		/// </summary>
		public Action<bool> Done;

		protected override void OnPostExecute(Java.Lang.Object result)
		{
			if (Done != null) { Done((bool)result); }
		}

		protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] values)
		{
            var mv = (RelativeLayout)values[0];
            var x = (int)values[2];
            var max = (int)values[3];
            var step = (int)values[4];
            var _root = (Activity)values[5];
			int endx;

            var mp = (ViewGroup.MarginLayoutParams)mv.LayoutParameters;

            // Each step uses the full display height.
            var hei = _root.Resources.DisplayMetrics.HeightPixels;

            var param = new RelativeLayout.LayoutParams(mv.Width, hei);


            int sx = mp.LeftMargin;
            // Fully open margin: a 1080px-wide view with max 240 gives -840, leaving 240px
            // visible.
            endx = -(mv.Width - max);

            // Opening from 0 with step 30 moves to -30, -60, and so on toward -840; closing from
            // -840 moves to -810 and on toward 0.
            int mLeft = sx + x * step;

			// Steps run only while the margin is strictly between endx and 0; the final assignment
			// then snaps to the exact end.
			while (mLeft > endx && mLeft < 0) {
                var stepParam = new RelativeLayout.LayoutParams(mv.Width, hei);
                stepParam.LeftMargin = mLeft;
                // Layout changes are posted to the UI thread; each step gets its own params
                // object.
                _root.RunOnUiThread(() => { mv.LayoutParameters = stepParam; });

				System.Threading.Thread.Sleep(1);
				mLeft += x * step;
			}
            param.LeftMargin = x == -1 ? endx : 0;
            _root.RunOnUiThread(() => { mv.LayoutParameters = param; });

			// Passed to Done, which stores it in isAnimate.
			return false; //isAnimate = false
		}
	}
}
