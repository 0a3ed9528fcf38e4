/*
 * Base activity for directory detail screens. It sets up the shared list-and-detail layout, the
 * header title and its colour, and the top and bottom title views, then calls the subclass's
 * DataBind. The map icon is hidden on every screen except the tenant one. When OnlineOnly is true
 * and the device is offline, OfflineErrorMsg is shown and DataBind is never called. Subclasses
 * place their content with AddInfoPanel.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Webkit;
using Mellatra.Core;
using Android.Content;
using Android.Views;
using Mellatra.Android.Activities.Controller;

namespace Mellatra.Android.Activities.Search
{
	/// <summary>
	/// Abstract Class for Directory Detail Activities
	/// </summary>
	[Activity(
		Label = "DirectoryInfo",
		ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)
	]
	public abstract class AbstractDirectoryDetail : ScreenMenu
	{
		protected const string SEPERATOR = " >> ";
		protected TextView topTitle, bottomTitle;

		protected virtual string HeaderTitle
		{
			get
			{
				return AppGlobal.Resources.GetString("customerSupportText");
			}
		}

		protected virtual string OfflineErrorMsg
		{
			get { return AppGlobal.Resources.GetString("no_internet_search_detail_warning"); }
		}

		protected virtual bool OnlineOnly
		{
			get { return true; }
		}

		protected override void OnCreate(global::Android.OS.Bundle bundle)
		{
			// The layout is assigned before base.OnCreate runs.
			contentLayout = Resource.Layout.WOListAndDetailLayout;
			base.OnCreate(bundle);
			SetHeaderTitle(HeaderTitle);
            // Assign header field colour
			SetHeaderBackgroundColor(Resource.Color.MainBlack);

			topTitle = FindViewById<TextView>(Resource.Id.WOListTopTextView);
			bottomTitle = FindViewById<TextView>(Resource.Id.WODetailBottomTextView);

			// The map icon stays visible only when HeaderTitle equals the upper-cased Tenant
			// string exactly.
			if (HeaderTitle != AppGlobal.Resources.GetString("Tenant").ToUpper())
			{
				FindViewById<ImageView>(Resource.Id.WOListMapImageView).Visibility = ViewStates.Invisible;
			}

			if (OnlineOnly && !AppGlobal.IsOnline())
			{
				UiHelper.NotifyOffline(this, OfflineErrorMsg);
				return;
			}

			DataBind();
		}

		protected void AddInfoPanel(InfoPanel info)
		{
			RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.WrapContent);
			p.SetMargins(10, 5, 10, 5);

			// A panel whose LayoutBelowResource is zero or less gets no Below rule and is placed
			// at the layout's default position.
			if (info.LayoutBelowResource > 0)
			{
				p.AddRule(LayoutRules.Below, info.LayoutBelowResource);
			}

			FindViewById<RelativeLayout>(Resource.Id.WODetailLayout).AddView(info, p);
		}

		protected abstract void DataBind();
	}
}
