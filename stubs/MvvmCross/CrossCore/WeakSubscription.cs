// Stand-in for MvvmCross 3 (Cirrious) CrossCore.WeakSubscription: property-changed subscriptions that do not keep their handler's owner alive.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Cirrious.CrossCore.WeakSubscription
{
	/// <summary>
	/// Forwards PropertyChanged of a source to a handler. The handler's owner is held weakly: once it is
	/// collected the subscription detaches itself. Dispose detaches at once.
	/// </summary>
	public class MvxNotifyPropertyChangedEventSubscription : IDisposable
	{
		/// <summary>
		/// The source is held strongly here, unlike MvvmCross, whose subscription keeps only a weak
		/// reference to it.
		/// </summary>
		private readonly INotifyPropertyChanged _source;
		private readonly WeakReference _target;
		private readonly MethodInfo _method;
		private readonly EventHandler<PropertyChangedEventArgs> _staticHandler;
		private bool _subscribed;

		public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> handler)
		{
			if (source == null)
				throw new ArgumentNullException("source");
			if (handler == null)
				throw new ArgumentNullException("handler");
			_source = source;
			if (handler.Target == null)
				_staticHandler = handler;
			else
			{
				_target = new WeakReference(handler.Target);
				_method = handler.GetMethodInfo();
			}
			_source.PropertyChanged += OnSourceChanged;
			_subscribed = true;
		}

		private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_staticHandler != null)
			{
				_staticHandler(sender, e);
				return;
			}
			var target = _target.Target;
			if (target == null)
			{
				Dispose();
				return;
			}
			try
			{
				_method.Invoke(target, new[] { sender, e });
			}
			catch (TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		public void Dispose()
		{
			if (!_subscribed)
				return;
			_subscribed = false;
			_source.PropertyChanged -= OnSourceChanged;
		}
	}

	public static class MvxWeakSubscriptionExtensionMethods
	{
		public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
		{
			return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
		}
	}

	/// <summary>Calls handlers when named properties of a source change (all of them on a change of every property).</summary>
	public class MvxPropertyChangedListener : IDisposable
	{
		private readonly Dictionary<string, List<EventHandler<PropertyChangedEventArgs>>> _handlers =
			new Dictionary<string, List<EventHandler<PropertyChangedEventArgs>>>();
		private readonly MvxNotifyPropertyChangedEventSubscription _subscription;

		public MvxPropertyChangedListener(INotifyPropertyChanged source)
		{
			_subscription = source.WeakSubscribe(OnPropertyChanged);
		}

		public MvxPropertyChangedListener Listen(string propertyName, EventHandler<PropertyChangedEventArgs> handler)
		{
			List<EventHandler<PropertyChangedEventArgs>> list;
			if (!_handlers.TryGetValue(propertyName, out list))
				_handlers[propertyName] = list = new List<EventHandler<PropertyChangedEventArgs>>();
			list.Add(handler);
			return this;
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var toCall = new List<EventHandler<PropertyChangedEventArgs>>();
			if (string.IsNullOrEmpty(e.PropertyName))
			{
				foreach (var list in _handlers.Values)
					toCall.AddRange(list);
			}
			else
			{
				List<EventHandler<PropertyChangedEventArgs>> list;
				if (_handlers.TryGetValue(e.PropertyName, out list))
					toCall.AddRange(list);
			}
			foreach (var handler in toCall)
				handler(sender, e);
		}

		public void Clear()
		{
			_handlers.Clear();
		}

		public void Dispose()
		{
			_subscription.Dispose();
			Clear();
		}
	}
}
