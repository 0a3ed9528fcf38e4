// Stand-in for the Google Analytics tracker (AS.Google.Analytics.Droid): hits are recorded, nothing is sent.
using System.Collections.Generic;

namespace AS.Google.Analytics.Droid
{
	public class GoogleAnalyticsTracker
	{
		private static readonly Dictionary<string, GoogleAnalyticsTracker> trackers = new Dictionary<string, GoogleAnalyticsTracker>();
		private static readonly List<string> hits = new List<string>();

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

		private static void Record(string hit)
		{
			lock (hits)
				hits.Add(hit);
		}

		public void TrackScreenView(string screenName, bool isOnline) => Record("screen " + screenName);

		public void TrackEvent(string category, string action, bool isOnline) => Record("event " + category + "/" + action);

		public void TrackEvent(string category, string action, string label, bool isOnline) => Record("event " + category + "/" + action + "/" + label);
	}
}
