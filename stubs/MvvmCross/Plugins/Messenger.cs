// Stand-in for MvvmCross 3 (Cirrious) Messenger plugin: a publish/subscribe hub for MvxMessage types.
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Messenger
{
	public abstract class MvxMessage
	{
		/// <summary>
		/// The sender is checked but not stored, unlike MvvmCross, where MvxMessage keeps it in a
		/// Sender property.
		/// </summary>
		protected MvxMessage(object sender)
		{
			if (sender == null)
				throw new ArgumentNullException("sender");
		}
	}

	/// <summary>Identifies a subscription; disposing it unsubscribes.</summary>
	public sealed class MvxSubscriptionToken : IDisposable
	{
		private Action _disposeMe;

		public MvxSubscriptionToken(Guid id, Action disposeMe)
		{
			Id = id;
			_disposeMe = disposeMe;
		}

		public Guid Id { get; private set; }

		public void Dispose()
		{
			var disposeMe = _disposeMe;
			_disposeMe = null;
			if (disposeMe != null)
				disposeMe();
		}
	}

	public interface IMvxMessenger
	{
		MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
		MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
		void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage;
		void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
	}

	/// <summary>
	/// Keeps subscriptions (strongly) per message type. Publish delivers to the subscribers of the
	/// message's type in subscription order: inline, or through the main-thread dispatcher for
	/// SubscribeOnMainThread (inline when none is registered).
	/// </summary>
	public class MvxMessengerHub : IMvxMessenger
	{
		private sealed class Subscription
		{
			public Guid Id;
			public Action<MvxMessage> Deliver;
		}

		private readonly object _lock = new object();
		private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

		/// <summary>
		/// Subscriptions here are held by strong reference until they are unsubscribed; MvvmCross's
		/// hub subscribes weakly by default, so there a subscription lapses once nothing references
		/// its token.
		/// </summary>
		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			return Add(typeof(TMessage), message => deliveryAction((TMessage)message));
		}

		public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			return Add(typeof(TMessage), message => MvxMainThreadDispatchingObject.InvokeOnMainThreadStatic(() => deliveryAction((TMessage)message)));
		}

		public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionToken) where TMessage : MvxMessage
		{
			if (subscriptionToken != null)
				Remove(typeof(TMessage), subscriptionToken.Id);
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			if (message == null)
				throw new ArgumentNullException("message");
			Subscription[] toNotify;
			lock (_lock)
			{
				List<Subscription> list;
				if (!_subscriptions.TryGetValue(message.GetType(), out list))
					return;
				toNotify = list.ToArray();
			}
			foreach (var subscription in toNotify)
				subscription.Deliver(message);
		}

		private MvxSubscriptionToken Add(Type messageType, Action<MvxMessage> deliver)
		{
			var subscription = new Subscription { Id = Guid.NewGuid(), Deliver = deliver };
			lock (_lock)
			{
				List<Subscription> list;
				if (!_subscriptions.TryGetValue(messageType, out list))
					_subscriptions[messageType] = list = new List<Subscription>();
				list.Add(subscription);
			}
			return new MvxSubscriptionToken(subscription.Id, () => Remove(messageType, subscription.Id));
		}

		private void Remove(Type messageType, Guid id)
		{
			lock (_lock)
			{
				List<Subscription> list;
				if (_subscriptions.TryGetValue(messageType, out list))
					list.RemoveAll(s => s.Id == id);
			}
		}
	}

	/// <summary>Registers the hub as IMvxMessenger.</summary>
	public class PluginLoader : MvxPluginLoaderBase
	{
		public static readonly PluginLoader Instance = new PluginLoader();

		protected override void Load()
		{
			Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
		}
	}
}
