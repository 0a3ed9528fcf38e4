// Stand-in for the Google Analytics tracker (AS.Google.Analytics.Droid): nothing is recorded or sent.
using System.Collections.Generic;

namespace AS.Google.Analytics.Droid
{
	public class GoogleAnalyticsTracker
	{
		private static readonly Dictionary<string, GoogleAnalyticsTracker> trackers = new Dictionary<string, GoogleAnalyticsTracker>();

		private GoogleAnalyticsTracker(string trackingId, int dispatchPeriodInSeconds)
		{
			TrackingId = trackingId;
			DispatchPeriodInSeconds = dispatchPeriodInSeconds;
		}

		public string TrackingId { get; }

		public int DispatchPeriodInSeconds { get; }

		public static GoogleAnalyticsTracker GetInstance(string trackingId, int dispatchPeriodInSeconds)
		{
			lock (trackers)
			{
				if (!trackers.TryGetValue(trackingId, out var tracker))
					trackers[trackingId] = tracker = new GoogleAnalyticsTracker(trackingId, dispatchPeriodInSeconds);
				return tracker;
			}
		}

		public void TrackScreenView(string screenName, bool isOnline) { }

		public void TrackEvent(string category, string action, bool isOnline) { }

		public void TrackEvent(string category, string action, string label, bool isOnline) { }
	}
}
