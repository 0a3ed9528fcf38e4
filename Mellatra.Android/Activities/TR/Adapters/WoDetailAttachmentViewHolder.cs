/*
 * Keeps the file-name and file-size text views of one attachment row, found by id once in
 * BindView. WoDetailAttachmentActivity fills them on each bind.
 */
namespace Mellatra.Android.Activities.TR.Adapters {
	using Mellatra.Android.Adapters;
	using Mellatra.Employees.Api.Models;
	using global::Android.Graphics;
	using global::Android.Graphics.Drawables;
	using global::Android.Views;
	using global::Android.Widget;

	public class AttachmentViewHolder : MellatraViewHolder {

		public TextView FileName { get; private set; }
		public TextView FileSize { get; private set; }

		public override void BindView (View view) {
			this.FileName = view.FindViewById<TextView>(Resource.Id.attachmentFileName);
			this.FileSize = view.FindViewById<TextView>(Resource.Id.attachmentFileSize);
		}
	}
}
