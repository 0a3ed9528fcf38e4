using Mellatra.Core;

namespace Mellatra.Android.Activities
{
	public abstract partial class BaseWoFragmentActivity
	{
		/// <summary>
		/// The title bar of the layout: the screen's title and colour (the offline colour while offline) and the
		/// button that opens the sliding menu (shown by LoadSlidingMenu when the screen has a menu).
		/// </summary>
		protected virtual void SetupTitleBar ()
		{
			actionBar = FindViewById<LegacyBar.Library.Bar.LegacyBar> (Resource.Id.actionbar);
			actionBar.Title = Title;
			// This colour is chosen once, at setup; OnNetworkStatusChanged recolours the bar on
			// later connectivity changes.
			actionBar.BackgroundColorRaw = AppGlobal.IsOnline () ? TitleBarColor : Resource.Color.HeaderBkgWarning;
			// Created here but not added; LoadSlidingMenu adds it only when a menu exists.
			menuAction = new TitleBarAction (Resource.Drawable.Peltatix_global_btn_submenu_001, OnMenuPressed);
		}
	}
}
