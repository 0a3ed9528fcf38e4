// Stand-in for Acr.UserDialogs' UserDialogs entry point (not served here): the dialog service the app resolves,
// and the list of dialogs open now, which the host reads and answers (see DialogRequest).
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
	public static class UserDialogs
	{
		private static readonly object _gate = new object();
		private static readonly List<DialogRequest> _open = new List<DialogRequest>();

		public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

		/// <summary>Raised after a dialog was opened or closed.</summary>
		public static event EventHandler Changed;

		/// <summary>The dialogs open now, oldest first: the last one is on top.</summary>
		public static IReadOnlyList<DialogRequest> Open
		{
			get
			{
				lock (_gate)
				{
					return _open.ToArray();
				}
			}
		}

		/// <summary>Called by the app as it starts: a new start has no dialogs open.</summary>
		public static void Init(Func<object> topActivityFactory)
		{
			// The factory is ignored here; Acr.UserDialogs uses it to find the current activity.
			lock (_gate)
			{
				_open.Clear();
			}
			OnChanged();
		}

		internal static void Add(DialogRequest request)
		{
			lock (_gate)
			{
				if (_open.Contains(request))
					return;
				_open.Add(request);
			}
			OnChanged();
		}

		internal static bool Remove(DialogRequest request)
		{
			lock (_gate)
			{
				if (!_open.Remove(request))
					return false;
			}
			OnChanged();
			return true;
		}

		private static void OnChanged()
		{
			var handler = Changed;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
	}
}
