// Stand-in for the phone (the Android host): the touch commands read from standard input (tap, type, pick, scroll, menu, back, button, scan, camera, done, network, location).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Mellatra.Device
{
	/// <summary>Carries out one command line on the app, as a person at the phone would. A refused command throws <see cref="CommandException"/>.</summary>
	internal sealed class Commands
	{
		public const string Usage = "commands: screen | tap ID|TEXT | type ID TEXT | pick ID N | scroll ID N | menu [TITLE] | back | button positive|negative|neutral | scan CODE | camera ok|cancel | done ID | network on|off | location LAT LNG | push KEY=VALUE ... | notification N | quit";

		private readonly TextWriter output;
		private readonly DialogStack dialogs;

		public Commands(TextWriter output, DialogStack dialogs)
		{
			this.output = output;
			this.dialogs = dialogs;
		}

		public bool QuitRequested { get; private set; }

		public void Execute(string line)
		{
			line = (line ?? string.Empty).Trim();
			var verb = FirstWord(line, out var rest);
			switch (verb.ToLowerInvariant())
			{
				case "":
				case "screen":
					return;
				case "tap":
					Tap(rest.Trim().Length > 0 ? rest.Trim() : throw new CommandException("usage: tap ID|TEXT"));
					return;
				case "type":
					var id = FirstWord(rest, out var text);
					if (id.Length == 0)
						throw new CommandException("usage: type ID TEXT");
					Type(id, text);
					return;
				case "pick":
					var target = FirstWord(rest, out var number);
					if (target.Length == 0 || !int.TryParse(number, out var index))
						throw new CommandException("usage: pick ID N");
					Pick(target, index);
					return;
				case "scroll":
					var scrolled = FirstWord(rest, out var row);
					if (scrolled.Length == 0 || !int.TryParse(row, out var top))
						throw new CommandException("usage: scroll ID N");
					Scroll(scrolled, top);
					return;
				case "menu":
					Menu(rest);
					return;
				case "back":
					Back();
					return;
				case "button":
					Button(Single(rest, "button positive|negative|neutral").ToLowerInvariant());
					return;
				case "scan":
					if (rest.Length == 0)
						throw new CommandException("usage: scan CODE");
					if (!StandInHost.DeliverScan(rest))
						throw new CommandException("nothing on this screen is scanning");
					return;
				case "camera":
					var answer = Single(rest, "camera ok|cancel").ToLowerInvariant();
					if (answer != "ok" && answer != "cancel")
						throw new CommandException("usage: camera ok|cancel");
					if (!StandInHost.AnswerImageRequest(answer == "ok"))
						throw new CommandException("no camera or gallery request is pending");
					return;
				case "done":
					Done(Single(rest, "done ID"));
					return;
				case "network":
					switch (rest.ToLowerInvariant())
					{
						case "on": StandInHost.NetworkConnected = true; return;
						case "off": StandInHost.NetworkConnected = false; return;
						default: throw new CommandException("usage: network on|off");
					}
				case "location":
					var latitude = FirstWord(rest, out var longitude);
					if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) || Math.Abs(lat) > 90
						|| !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lng) || Math.Abs(lng) > 180)
						throw new CommandException("usage: location LAT LNG (degrees, e.g. location 43.6532 -79.3832)");
					StandInHost.MoveTo(lat, lng);
					return;
				case "push":
					Push(rest);
					return;
				case "notification":
					if (!int.TryParse(rest.Trim(), out var shown))
						throw new CommandException("usage: notification N");
					if (!StandInHost.TapNotification(shown))
						throw new CommandException("no notification #" + shown + " is shown");
					return;
				case "quit":
					QuitRequested = true;
					return;
				default:
					throw new CommandException("unknown command '" + verb + "'; " + Usage);
			}
		}

		// --- commands ---

		private void Tap(string id)
		{
			var view = FindView(id);
			// A real phone ignores a tap on a disabled view without any sign, but here the command
			// is refused.
			if (!view.Enabled)
				throw new CommandException(id + " is disabled");
			bool handled = false;
			StandInHost.Run(() =>
			{
				if (view.FocusableInTouchMode)
					view.RequestFocus();
				handled = view.PerformClick() || view is CompoundButton || RowClick(view) || ParentClick(view);
			});
			// Where nothing takes a tap, a real phone shows nothing, but here a note is printed.
			if (!handled && !(view is EditText))
				Note(id + " does not respond to taps");
		}

		/// <summary>A tap on a view that does not handle it reaches the nearest enclosing view that does.</summary>
		private static bool ParentClick(View view)
		{
			for (var parent = view.Parent as View; parent != null; parent = parent.Parent as View)
				if (parent.PerformClick())
					return true;
			return false;
		}

		/// <summary>A tap inside a list row that nothing on the way handles is a tap on the row.</summary>
		private static bool RowClick(View view)
		{
			for (View child = view, parent = view.Parent as View; parent != null; child = parent, parent = parent.Parent as View)
			{
				if (parent is ListView list)
					return list.TapRow(list.IndexOfChild(child));
				if (parent is AdapterView adapterView)
				{
					int position = adapterView.IndexOfChild(child);
					return adapterView.PerformItemClick(child, position, adapterView.GetItemIdAtPosition(position));
				}
			}
			return false;
		}

		private void Type(string id, string text)
		{
			if (id == "dialog")
			{
				switch (dialogs.Top)
				{
					case DialogRequest prompt when prompt.Kind == DialogKind.Prompt:
						dialogs.Type(prompt, text);
						return;
					case Dialog dialog when FirstEditText(dialog.ContentRoot) is EditText field:
						TypeInto(field, text);
						return;
					case null:
						throw new CommandException("no dialog is open");
					default:
						throw new CommandException("the dialog on top has no text field");
				}
			}
			var view = FindView(id);
			if (view is TimePicker || view is DatePicker)
			{
				SetPicker(id, view, text.Trim());
				return;
			}
			if (!(view is EditText edit))
				throw new CommandException(id + " is a " + ScreenPrinter.ShortType(view.GetType()) + ", not a text field");
			if (!edit.Enabled)
				throw new CommandException(id + " is disabled");
			TypeInto(edit, text);
		}

		/// <summary>A time (HH:MM) or date (YYYY-MM-DD) keyed into a picker, as its text-input mode takes it.</summary>
		private static void SetPicker(string id, View view, string text)
		{
			if (view is TimePicker time)
			{
				if (!TimeSpan.TryParseExact(text, "h\\:mm", CultureInfo.InvariantCulture, out var at))
					throw new CommandException("usage: type " + id + " HH:MM (a time of day, e.g. 14:30)");
				StandInHost.Run(() => { time.Hour = at.Hours; time.Minute = at.Minutes; });
				return;
			}
			if (!DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
				throw new CommandException("usage: type " + id + " YYYY-MM-DD (a date, e.g. 2030-01-31)");
			StandInHost.Run(() => ((DatePicker)view).UpdateDate(date.Year, date.Month - 1, date.Day));
		}

		/// <summary>The keyboard's action key (Done, or the field's own IME action) pressed while typing in a text field.</summary>
		private void Done(string id)
		{
			var view = FindView(id);
			if (!(view is EditText edit))
				throw new CommandException(id + " is a " + ScreenPrinter.ShortType(view.GetType()) + ", not a text field");
			StandInHost.Run(() =>
			{
				edit.RequestFocus();
				var action = edit.ImeOptions == global::Android.Views.InputMethods.ImeAction.Unspecified ? global::Android.Views.InputMethods.ImeAction.Done : edit.ImeOptions;
				edit.OnEditorAction(action);
			});
		}

		private static void TypeInto(EditText field, string text) => StandInHost.Run(() =>
		{
			field.RequestFocus();
			field.Type(text);
		});

		private static EditText FirstEditText(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return null;
			if (view is EditText edit)
				return edit.Enabled ? edit : null;
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					if (FirstEditText(child) is EditText found)
						return found;
			return null;
		}

		private void Pick(string id, int index)
		{
			if (id == "dialog")
			{
				PickInDialog(index);
				return;
			}
			var view = FindView(id);
			if (!view.Enabled)
				throw new CommandException(id + " is disabled");
			if (!(view is AdapterView list))
				throw new CommandException(id + " is a " + ScreenPrinter.ShortType(view.GetType()) + "; pick works on lists, spinners and dialogs");
			PickInList(id, list, index);
		}

		/// <summary>A swipe on a list until the row at that position is the top one.</summary>
		private void Scroll(string id, int index)
		{
			var view = FindView(id);
			if (!(view is AbsListView list))
				throw new CommandException(id + " is a " + ScreenPrinter.ShortType(view.GetType()) + "; scroll works on lists");
			if (index < 0 || index >= list.Count)
				throw new CommandException(id + " has " + list.Count + " rows; there is no row " + index);
			StandInHost.Run(() => list.ScrollTo(index));
		}

		private void PickInList(string id, AdapterView list, int index)
		{
			if (index < 0 || index >= list.Count)
				throw new CommandException(id + " has " + list.Count + " items; there is no item " + index);
			if (list is Spinner spinner)
			{
				// On a real phone, picking from a spinner means opening its dropdown first. Here
				// the selection is set at once, with no dropdown shown.
				StandInHost.Run(() => spinner.SetSelection(index));
				return;
			}
			if (list.ChildCount != Math.Min(list.Count, AdapterView.MaxRows))
				StandInHost.Run(list.RefreshRows);
			if (list.RawAdapter is IListAdapter adapter && !adapter.IsEnabled(index))
				throw new CommandException("row " + index + " of " + id + " is disabled");
			bool handled = false;
			StandInHost.Run(() => handled = list is ListView rows
				? rows.TapRow(index)
				: list.PerformItemClick(list.GetChildAt(index), index, list.GetItemIdAtPosition(index)));
			if (!handled)
				Note(id + " does not respond to taps on its rows");
		}

		private void PickInDialog(int index)
		{
			switch (dialogs.Top)
			{
				case null:
					throw new CommandException("no dialog is open");
				case DialogRequest request:
					if (request.Kind != DialogKind.ActionSheet)
						throw new CommandException("the " + KindName(request) + " dialog on top has no options");
					if (index < 0 || index >= request.Options.Count)
						throw new CommandException("the action sheet has " + request.Options.Count + " options; there is no option " + index);
					StandInHost.Run(() => request.Pick(index));
					return;
				case AlertDialog alert when alert.Items != null:
					if (index < 0 || index >= alert.Items.Count)
						throw new CommandException("the dialog has " + alert.Items.Count + " items; there is no item " + index);
					StandInHost.Run(() => alert.ChooseItem(index));
					return;
				case Dialog dialog when FirstList(dialog.ContentRoot) is AdapterView list:
					PickInList("the dialog's list", list, index);
					return;
				default:
					throw new CommandException("the dialog on top has no items");
			}
		}

		private static AdapterView FirstList(View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return null;
			if (view is AdapterView list)
				return list;
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					if (FirstList(child) is AdapterView found)
						return found;
			return null;
		}

		private void Menu(string title)
		{
			if (dialogs.Top != null)
				throw new CommandException("a dialog is open; the options menu is behind it");
			if (StandInHost.TopActivity == null)
				throw new CommandException("no activity is showing");
			if (title.Length > 0 && StandInHost.SelectMenuItem(title))
				return;
			var menu = StandInHost.OptionsMenu();
			var titles = new List<string>();
			for (int i = 0; menu != null && i < menu.Size(); i++)
			{
				var item = menu.GetItem(i);
				if (item.IsVisible)
					titles.Add(item.TitleFormatted?.ToString() + (item.IsEnabled ? string.Empty : " [disabled]"));
			}
			var list = titles.Count == 0 ? "this screen has no options menu" : "menu: " + string.Join(" | ", titles);
			if (title.Length == 0)
				output.WriteLine("-- " + list);
			else
				throw new CommandException("no menu item '" + title + "'; " + list);
		}

		private void Back()
		{
			switch (dialogs.Top)
			{
				case DialogRequest request when request.Kind == DialogKind.Loading:
					throw new CommandException("a loading dialog is showing; Back does not close it");
				case DialogRequest request:
					StandInHost.Run(() => request.Answer(false));
					return;
				default:
					if (dialogs.Top == null && StandInHost.TopActivity == null)
						throw new CommandException("no activity is showing");
					StandInHost.Back();
					return;
			}
		}

		private void Button(string which)
		{
			DialogButtonType type;
			switch (which)
			{
				case "positive": type = DialogButtonType.Positive; break;
				case "negative": type = DialogButtonType.Negative; break;
				case "neutral": type = DialogButtonType.Neutral; break;
				default: throw new CommandException("usage: button positive|negative|neutral");
			}
			switch (dialogs.Top)
			{
				case null:
					throw new CommandException("no dialog is open");
				case DialogRequest request:
					AnswerRequest(request, type);
					return;
				case AlertDialog alert:
					bool pressed = false;
					StandInHost.Run(() => pressed = alert.PressButton(type));
					if (!pressed)
						throw new CommandException("the dialog has no " + which + " button");
					return;
				default:
					throw new CommandException("the dialog on top has no buttons");
			}
		}

		private void AnswerRequest(DialogRequest request, DialogButtonType type)
		{
			var kind = KindName(request);
			if (request.Kind == DialogKind.Loading)
				throw new CommandException("a loading dialog has no buttons");
			if (type == DialogButtonType.Neutral)
				throw new CommandException("the " + kind + " dialog has no neutral button");
			bool ok = type == DialogButtonType.Positive;
			if (ok && request.Kind == DialogKind.ActionSheet)
				throw new CommandException("an action sheet has no OK button; pick dialog N, or button negative to dismiss it");
			if (!ok && request.Kind == DialogKind.Alert)
				throw new CommandException("an alert has only its OK button");
			var text = dialogs.TypedText(request);
			StandInHost.Run(() => request.Answer(ok, text));
		}

		/// <summary>A push message with data KEY=VALUE ... reaches the app (and shows as a notification).</summary>
		private static void Push(string rest)
		{
			var data = new Dictionary<string, string>();
			// Pairs are split on spaces, so a value here cannot hold a space, though real push
			// data values can.
			foreach (var pair in rest.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq <= 0)
					throw new CommandException("usage: push KEY=VALUE ...");
				data[pair.Substring(0, eq)] = pair.Substring(eq + 1);
			}
			if (data.Count == 0)
				throw new CommandException("usage: push KEY=VALUE ...");
			if (!StandInHost.DeliverPushMessage(data))
				throw new CommandException("the app has no messaging service");
		}

		// --- finding views ---

		/// <summary>The first shown view with this id name on the window on top (the top dialog, else the top activity).</summary>
		private View FindView(string id)
		{
			var top = dialogs.Top;
			if (top is DialogRequest request)
				throw new CommandException(request.Kind == DialogKind.Loading
					? "a loading dialog is showing; the app is busy"
					: "an open " + KindName(request) + " dialog waits for an answer; answer it first (button, type dialog, pick dialog, back)");
			var activityRoot = StandInHost.TopActivity?.ContentRoot;
			var root = top is Dialog dialog ? dialog.ContentRoot : activityRoot;
			if (root == null)
				throw new CommandException("no activity is showing");
			// OUTER/ID: the view inside the named one, where compound views repeat their inner ids
			for (int slash = id.IndexOf('/'); slash > 0 && FirstShown(root, id.Substring(0, slash)) is View outer; slash = id.IndexOf('/'))
			{
				root = outer;
				id = id.Substring(slash + 1);
			}
			var matches = new List<View>();
			Collect(root, id, matches);
			if (matches.Count == 0)
				CollectText(root, id, matches);
			if (matches.Count == 0)
			{
				var behind = new List<View>();
				if (top != null && activityRoot != null)
					Collect(activityRoot, id, behind);
				throw new CommandException(behind.Count > 0 ? id + " is behind the open dialog" : "no view '" + id + "' on this screen");
			}
			return matches.FirstOrDefault(v => v.IsShown) ?? throw new CommandException(id + " is hidden");
		}

		private static View FirstShown(View root, string id)
		{
			var matches = new List<View>();
			Collect(root, id, matches);
			return matches.FirstOrDefault(v => v.IsShown);
		}

		private static void Collect(View view, string id, List<View> matches)
		{
			if (ScreenPrinter.IdName(view) == id)
				matches.Add(view);
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					Collect(child, id, matches);
		}

		/// <summary>Views without an id are found by the text they show, as a person would point at them.</summary>
		private static void CollectText(View view, string text, List<View> matches)
		{
			if (view is TextView label && view.IsShown && string.Equals(label.Text?.Trim(), text, StringComparison.OrdinalIgnoreCase))
				matches.Add(view);
			if (view is ViewGroup group)
				foreach (var child in group.Children.ToList())
					CollectText(child, text, matches);
		}

		// --- helpers ---

		private void Note(string text) => output.WriteLine("! " + text);

		private static string KindName(DialogRequest request) => request.Kind.ToString().ToLowerInvariant();

		private static string FirstWord(string text, out string rest)
		{
			text = text.TrimStart();
			int space = text.IndexOf(' ');
			if (space < 0)
			{
				rest = string.Empty;
				return text;
			}
			rest = text.Substring(space + 1);
			return text.Substring(0, space);
		}

		private static string Single(string rest, string usage)
		{
			var word = rest.Trim();
			if (word.Length == 0 || word.Contains(' '))
				throw new CommandException("usage: " + usage);
			return word;
		}
	}

	/// <summary>A command the device refuses (unknown command, no such view, ...): printed as "! message".</summary>
	internal sealed class CommandException : Exception
	{
		public CommandException(string message) : base(message)
		{
		}
	}
}
