// Stand-in for Xamarin.Firebase.Messaging: FirebaseMessagingService (push messages are handed in by the host).
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Messaging
{
	/// <summary>
	/// The base HandleIntent does nothing here, while the library's passes a message on to
	/// OnMessageReceived.
	/// </summary>
	public abstract class FirebaseMessagingService : Service
	{
		public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

		/// <summary>A push message arrived (its data are the intent's extras).</summary>
		public virtual void HandleIntent(Intent intent)
		{
		}

		/// <summary>A new registration token was issued.</summary>
		public virtual void OnNewToken(string token)
		{
		}

		public override IBinder OnBind(Intent intent) => null;
	}
}
