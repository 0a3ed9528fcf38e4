/*
 * Lists the attachments for one equipment ID read from the launching intent. OnCreate starts the
 * fetch. The first result builds the attachment view, and later results rebind it. The overridden
 * SetHeaderBackgroundColor also checks connectivity: it dismisses the dialog when online, and when
 * offline it shows a blocking dialog that returns to Home.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;

using static Android.Views.View;
using Mellatra.Employees.Api.Models;
using Mellatra.Android.Activities.AssetTag.Views;
using Mellatra.Core;
using Java.Interop;
using Fragment = Android.App.Fragment;

namespace Mellatra.Android.Activities.AssetTag {
	[Activity(Label = "EquipmentWoAttachmentActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class EquipmentAttachmentsActivity: ScreenBase
	{
		public static string INTENT_KEY_EQUIP_ID = "passing_equip_id_get_attachment";

		private EquipmentDetailAttachmentView equipmentDetailAttachmentView = null;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.layout_equipment_attachments_page);

			SetHeaderBackgroundColor(Resource.Color.sec_equip_color);
			SetHeaderTitle(AppGlobal.Resources.GetString("Attachments").ToUpper());

			FindViewById (Resource.Id.html_content_layout).Visibility = ViewStates.Invisible;

			// A missing extra gives the default 0, and 0 skips the fetch entirely.
			mEquipmentId = Intent.GetIntExtra(INTENT_KEY_EQUIP_ID, 0);

			if (mEquipmentId != 0)
			{
				fetchAttachments(mEquipmentId);
			}
		}

        AlertDialog alert;
		int mEquipmentId;
		/// <summary>
		/// Any exception while building or rebinding the view is caught, so StopLoading always runs
		/// after the callback.
		/// </summary>
		private void fetchAttachments (int equipmentId) {
			UiHelper.StartLoading (this, AppGlobal.Resources.GetString("loading"));

			UiHelper.DataBindAsync( this, Data.EquipmentAttachments.GetByEquipment(equipmentId), 

                (List<EquipmentAttachment> result) =>
                {
                    try
                    {
						if(equipmentDetailAttachmentView == null) {
							equipmentDetailAttachmentView = new EquipmentDetailAttachmentView (this, result.ToArray ());
						} else {
							equipmentDetailAttachmentView.bindWithList(result.ToArray ());
						}
                    }
                    catch(Exception)
                    {
                    }
                    UiHelper.StopLoading (this);
                }
			);
		}

		protected override void OnResume() {
			// Set before base.OnResume, so the screen name is already in place when the base class
			// runs.
			ScreenName = AnalyticsConstants.Screens.EQ_ATTACHMENTS;

			base.OnResume();

			base.SetHeaderBackgroundColor(Resource.Color.sec_equip_color);
		}

		/// <summary>
		/// With no event args it polls AppGlobal.IsOnline, and with args it uses their isConnect.
		/// Offline shows a non-cancelable dialog whose OK finishes this screen and opens Home with
		/// ClearTop.
		/// </summary>
		protected override void SetHeaderBackgroundColor (int cl, NetworkStatusChangedEventArgs connect = null)
		{
			base.SetHeaderBackgroundColor (cl, connect);

			if (connect == null ? AppGlobal.IsOnline () : connect.isConnect) {
				if(alert != null)
					alert.Dismiss();

			} else {
				RunOnUiThread(() => {                
                    if (alert != null)
                        alert.Dismiss();
                    alert = new AlertDialog.Builder(this)        
						.SetTitle(AppGlobal.Resources.GetString("Error").ToUpper())
						.SetMessage(AppGlobal.Resources.GetString("no_internet"))
						.SetPositiveButton(AppGlobal.Resources.GetString("OK"), (a, b)
						=> {          
							    Finish();
							    var intent = new Intent(this, typeof(Home));
							    intent.AddFlags(ActivityFlags.ClearTop);
							    StartActivity(intent);
						})
                        .SetCancelable(false)
					    .Create();

                    alert.Show();
				});
			}
		}
	}
}
