/*
 * Data holder for download progress: file name, percent and bytes done, total size, rate, start
 * time and time remaining.
 */
using System;

namespace Mellatra.Core.Models
{
	public class HttpFileProgressArgs
	{
		public string FileName {get;set;}
		public int PercentComplete { get; set; }
		public long BytesCompleted { get; set; }	
		public long FileSize { get; set; }			
		public double Kbs { get; set; }
		public DateTime StartTimeUtc { get; set; }
		public TimeSpan TimeRemaining { get; set;}
	}
}
