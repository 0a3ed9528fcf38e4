/*
 * Holds synced and sent counts for attachments, tasks and history, and derives totals and success
 * from them.
 */
using System.Data.Common;


namespace Mellatra.Core.Models
{
	public class InspectionPushSyncResults
	{
		public int AttachmentSyncCount { get; set; }
		public int AttachmentSentCount { get; set; }

		public int TaskSyncCount { get; set; }
		public int TaskSentCount { get; set; }

		public int HistorySyncCount { get; set; }
		public int HistorySentCount { get; set; }

		public int TotalItems {get { return AttachmentSyncCount + TaskSyncCount + HistorySyncCount; }}
		public int SentItems {get { return AttachmentSentCount + TaskSentCount + HistorySentCount ; }}

		/// <summary>
		/// True when the sums match, e.g. 2+3+1 synced against 2+3+1 sent; also true when all
		/// counts are zero.
		/// </summary>
		public bool SyncSuccess {get { return (TotalItems == SentItems); }}		
	}
}
