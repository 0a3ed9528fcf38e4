/*
 * Shows a conversation's messages in a list, with one layout for incoming messages (no sending
 * employee and a positive contact id) and another for all others. Each bind fills the row's HTML
 * text, its time, and a date header that appears only when the day changes from the previous row.
 * Tapping a long message switches it between a truncated 8-line view and a view of up to 100
 * lines. expandedItems remembers which message IDs are open, so a recycled row is restored to the
 * right state when it is bound again.
 */
namespace Mellatra.Android.Activities.TR.Adapters {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Mellatra.Android.Adapters;
	using Mellatra.Core;
	using static Mellatra.Core.Data;
	using Mellatra.Core.ViewModels;
	using Mellatra.Employees.Api.Client.Shared.Models;
	using Mellatra.Employees.Api.Models;
	using global::Android.App;
	using global::Android.Content;
	using global::Android.Graphics;
	using global::Android.Graphics.Drawables;
	using global::Android.Text;
	using global::Android.Text.Method;
	using global::Android.Text.Style;
	using global::Android.Views;
	using global::Android.Widget;


	public class MessageAdapter : MellatraAdapter<MessageViewHolder, Message> {
		/// <summary>
		/// Holds message IDs rather than positions, so a row's open state follows its message even
		/// if the list is reordered. The check in SetExpandState on every bind is what keeps
		/// recycled views from showing another row's state.
		/// </summary>
		private readonly List<int> expandedItems = new List<int> (10);

		public MessageAdapter (Context context)
			: base(context) {
		}

		/// <summary>
		/// Returns 0 for incoming rows and 1 for the rest. This must pick the same case as
		/// InflateItemView and stay below ViewTypeCount. For example, EmployeeFromID 0 with
		/// ContactID 7 gives 0, and EmployeeFromID 12 gives 1.
		/// </summary>
		public override int GetItemViewType (int position) 
		{
			Message msg = this.Data[position];
			return (msg.EmployeeFromID == 0 && msg.ContactID > 0) ? 0 : 1; // Tenant/Contact first
		}
		protected override View InflateItemView (int position, ViewGroup parent,  Message item) 
		{
			int resource = item.EmployeeFromID == 0 && item.ContactID > 0
				? Resource.Layout.MessageListItem // Tenant/Contact first
				: Resource.Layout.MessageListItemOutgoing;
			return this.LayoutInflater.Inflate (resource, null);
		}
		/// <summary>
		/// Equals the length of viewTypes, which is 2. Adding a layout means GetItemViewType must
		/// also return its index.
		/// </summary>
		public override int ViewTypeCount 
		{
			get { return MessageAdapter.viewTypes.Length; }
		}
		/// <summary>
		/// SetMessageDetails always writes the date text. SetDateVisibility then decides whether
		/// that header shows. Expand state is applied last, because it resets the line settings on
		/// the text view.
		/// </summary>
		protected override void OnBindItemView(MessageViewHolder viewHolder, Message item, int position) {
			this.SetMessageDetails(viewHolder, item);
			this.SetDateVisibility(viewHolder, item, position);
			this.SetExpandState(viewHolder, item);
		}
		protected override void OnItemSelected(MellatraItemSelectedEventArgs<Message> args) {
			MessageViewHolder viewHolder = (MessageViewHolder)args.View.Tag;
			TextView msgText = viewHolder.TextMsg;

			// there's no point in expanding messages with fewer than 6 lines
			if (msgText.LineCount < 6) {
				return;
			}

			// The message ID is stored, not the position, to match the lookup in SetExpandState.
			var itemID = args.Item.ID;
			// this is how we check if we need to expand or collapse the text view
			if (msgText.Ellipsize == TextUtils.TruncateAt.End) {
				this.ShowExpandedView(viewHolder);
				// The Contains check keeps each ID in the list at most once.
				if (!this.expandedItems.Contains(itemID)) {
					this.expandedItems.Add(itemID);
				}
			} else {
				this.ShowCollapsedView(viewHolder);
				if (this.expandedItems.Contains(itemID)) {
					this.expandedItems.Remove(itemID);
				}
			}
		}

		/// <summary>
		/// The header marks each change of calendar day between neighbouring rows. For example, a
		/// previous message sent at 23:50 on one day and this one at 00:10 the next day show the
		/// header. Two messages an hour apart on the same day hide it. This groups rows by day only
		/// when Data is in date order.
		/// </summary>
		private void SetDateVisibility (MessageViewHolder viewHolder, Message item, int pos) {
			// set the date visibility
			bool setDateVisible = false;
			if (pos == 0) {
				// first row, always visible
				setDateVisible = true;
			} else {
				// compare the date with previous date, set visible if they are different
				setDateVisible = this.Data[pos - 1].DateSent.Date != (item.DateSent).Date;
			}

			if (!setDateVisible) {
				viewHolder.MsgDateLayout.Visibility = ViewStates.Gone;
			}
			else {
				viewHolder.MsgDateLayout.Visibility = ViewStates.Visible;
				viewHolder.TextMsgDate.Text = item.DateSent.ToString(AppGlobal.Resources.GetString("Message_Date_Sent_Format"));
			}
		}
		private void SetExpandState (MessageViewHolder viewHolder, Message item) 
		{
			if (this.expandedItems.Contains(item.ID)) {
				this.ShowExpandedView(viewHolder);
			} else {
				this.ShowCollapsedView(viewHolder);
			}
		}
		/// <summary>
		/// Builds a small HTML string of a bold "from" label, an optional subject line and the
		/// body, then renders it with Html.FromHtml. The body is appended as is, so any markup
		/// inside it is interpreted rather than shown.
		/// </summary>
		private void SetMessageDetails (MessageViewHolder viewHolder, Message msg) {
			// set html fromatted text, and spannable content if it's not empty
			var sb = new StringBuilder ();
			sb.AppendFormat("<b>" + AppGlobal.Resources.GetString("from_message") + "</b> {0}<br>", msg.GetFromDetails());

			if (!msg.Subject.IsEmpty()) {
				sb.Append("<br><b>" + AppGlobal.Resources.GetString("subject_label") + " </b> " + msg.Subject);
			}

			sb.Append("<br><br>" + msg.Body);
			viewHolder.TextMsg.TextFormatted = Html.FromHtml(sb.ToString());

			// The time uses the current culture's short time pattern, while the date uses a format
			// string read from resources.
			viewHolder.TextMsgTime.Text = msg.DateSent.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
			viewHolder.TextMsgDate.Text = msg.DateSent.ToString(AppGlobal.Resources.GetString("Message_Date_Sent_Format"));
		}
		/// <summary>
		/// Clearing Ellipsize is also what OnItemSelected reads as "expanded" on the next tap.
		/// </summary>
		private void ShowExpandedView(MessageViewHolder viewHolder) {
			// allow viewing all messages without truncation
			viewHolder.TextMsg.Ellipsize = null;
			viewHolder.TextMsg.SetLines(0);
			viewHolder.TextMsg.SetMaxLines(100);
		}
		/// <summary>
		/// Ellipsize End is the marker OnItemSelected uses to detect the collapsed state, so the
		/// two Show methods must keep distinct ellipsize values.
		/// </summary>
		public void  ShowCollapsedView(MessageViewHolder viewHolder) {
			viewHolder.TextMsg.Ellipsize = TextUtils.TruncateAt.End;
			viewHolder.TextMsg.SetLines(8);
		}

		/// <summary>
		/// Only the length of this array is used. Its order matches the values from
		/// GetItemViewType: 0 is incoming and 1 is outgoing.
		/// </summary>
		private static readonly int[] viewTypes = new int[]
		{
			Resource.Layout.MessageListItem, Resource.Layout.MessageListItemOutgoing
		};
	}
}
