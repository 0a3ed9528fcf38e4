/*
 * Lists a work order's history entries using the HistoryEntry layout. All formatting is left to
 * HistoryViewHolder.SetContextData, which receives each item together with the owning activity.
 */
using Mellatra.Android.Adapters;
using Mellatra.Core;
using Mellatra.Employees.Api.Client.Shared.Models;
using Mellatra.Employees.Api.Models;
using static Mellatra.Core.Data;
using Mellatra.Core.ViewModels;
using Android.App;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Mellatra.Android.Activities.TR.Adapters {
	public class HistoryAdapter : MellatraAdapter<HistoryViewHolder, WoHistory> {
		/// <summary>
		/// Passed to the holder, which uses it to convert dip sizes and to choose date and time
		/// formats based on the activity's type name.
		/// </summary>
		private readonly Activity activity;

		public HistoryAdapter (Activity activity)
			: base(activity, Resource.Layout.HistoryEntry) 
		{
			this.activity = activity;
		}
		protected override void OnBindItemView(HistoryViewHolder viewHolder, WoHistory item, int position) {
			viewHolder.SetContextData(item, this.activity);
		}
	}
}
