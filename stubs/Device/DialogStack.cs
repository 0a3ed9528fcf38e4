// Stand-in for the phone (the Android host): the window stack of dialogs over the top activity (Android dialogs and Acr dialogs).
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Runtime;

namespace Mellatra.Device
{
	/// <summary>
	/// Open dialogs of both kinds in the order they came up (the last is on top), and the text typed into open prompts.
	/// Acr dialogs are stamped when UserDialogs reports a change; Android dialogs when they are first seen.
	/// </summary>
	internal sealed class DialogStack
	{
		private readonly object gate = new object();
		private readonly Dictionary<object, long> order = new Dictionary<object, long>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<DialogRequest, string> typed = new Dictionary<DialogRequest, string>(ReferenceEqualityComparer.Instance);
		private long next;

		public DialogStack()
		{
			UserDialogs.Changed += (sender, e) => Stamp();
		}

		/// <summary>The open dialogs (Dialog or DialogRequest), oldest first.</summary>
		public IReadOnlyList<object> Open()
		{
			lock (gate)
			{
				var open = Stamp();
				foreach (var gone in order.Keys.Where(k => !open.Contains(k)).ToList())
				{
					order.Remove(gone);
					if (gone is DialogRequest request)
						typed.Remove(request);
				}
				return open.OrderBy(d => order[d]).ToList();
			}
		}

		/// <summary>The dialog on top, or null when none is open.</summary>
		public object Top => Open().LastOrDefault();

		/// <summary>What was typed into an open prompt (null when nothing was).</summary>
		public string TypedText(DialogRequest prompt)
		{
			lock (gate)
				return typed.TryGetValue(prompt, out var text) ? text : null;
		}

		public void Type(DialogRequest prompt, string text)
		{
			lock (gate)
				typed[prompt] = text;
		}

		private HashSet<object> Stamp()
		{
			lock (gate)
			{
				// Android dialogs seen for the first time were up before the Acr change that calls this.
				var open = new HashSet<object>(ReferenceEqualityComparer.Instance);
				foreach (var dialog in StandInHost.Dialogs.Cast<object>().Concat(UserDialogs.Open))
				{
					open.Add(dialog);
					if (!order.ContainsKey(dialog))
						order[dialog] = ++next;
				}
				return open;
			}
		}
	}
}
