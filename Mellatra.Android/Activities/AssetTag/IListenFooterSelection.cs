/*
 * Declares three callbacks, one for each footer option: history, attachments and gauge readings.
 */
namespace Mellatra.Android.Activities.AssetTag
{
	public interface IListenFooterSelection
	{
		void OnWoHistoryOptionSelected();

		void OnAttachmentOptionSelected();

		void OnGaugeReadingOptionSelected();
	}
}
