/*
 * Keeps the views of one message row, looked up once by id in BindView and then filled by
 * MessageAdapter on every bind. MsgDateLayout wraps the whole date header, so hiding it hides the
 * date text too.
 */
namespace Mellatra.Android.Activities.TR.Adapters {
	using Mellatra.Android.Adapters;
	using Mellatra.Employees.Api.Models;
	using global::Android.Graphics;
	using global::Android.Graphics.Drawables;
	using global::Android.Views;
	using global::Android.Widget;

	public class MessageViewHolder : MellatraViewHolder {

		public TextView TextMsg { get; private set; }
		public TextView TextMsgTime { get; private set; }
		public TextView TextMsgDate { get; private set; }
		public RelativeLayout MsgDateLayout { get; private set; }

		/// <summary>
		/// These ids have to exist in both the incoming and the outgoing row layout, because the
		/// adapter uses this one holder for both.
		/// </summary>
		public override void BindView (View view) {
			this.TextMsg = view.FindViewById<TextView> (Resource.Id.textViewText);
			this.TextMsgDate = view.FindViewById<TextView> (Resource.Id.textViewDate);
			this.TextMsgTime = view.FindViewById<TextView> (Resource.Id.textViewTime);
			this.MsgDateLayout = view.FindViewById<RelativeLayout>(Resource.Id.dateLayoutMessage);
		}
	}
}
