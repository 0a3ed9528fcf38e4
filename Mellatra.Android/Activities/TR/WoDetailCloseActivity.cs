/*
 * Activity for closing a work order. It shows the close layout under an upper-cased "Close" title
 * with the work-order header colour, and builds its sliding menu from the close view model.
 */
using System;
using Android.App;
using Android.Content.PM;
using Mellatra.Core;
using Mellatra.Core.Droid;
using Mellatra.Core.ViewModels;
using Mellatra.Core.ViewModels.Tr.Actions;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Droid.Views;

namespace Mellatra.Android.Activities.TR
{
	[Activity( Label = "Close Work Order" , ScreenOrientation = ScreenOrientation.Portrait )]
	public class WoDetailCloseActivity:BaseWoFragmentActivity
	{
		public new CloseWorkOrderViewModel ViewModel
		{
			// Returns null rather than throwing if the base view model is of another type.
			get { return base.ViewModel as CloseWorkOrderViewModel; }
			set { base.ViewModel = value; }
		}

		protected override int TitleBarColor
		{
			get { return Resource.Color.txt_em_color3; }
		}

		protected override string Title
		{
			get { return AppGlobal.Resources.GetString("Close").ToUpper(); }
		}

		protected override int LayoutResourceID
		{
			get { return Resource.Layout.view_wo_close; }
		}

		/// <summary>
		/// Adds nothing to the base behaviour.
		/// </summary>
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
		}

		protected override void LoadActivitySlidingMenu()
		{
			LoadSlidingMenu( ViewModel );
		}

	}
}
