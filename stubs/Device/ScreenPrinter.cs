// Stand-in for the phone (the Android host): the screen as plain text (top activity, its views, dialogs, and what happened since the last print).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Mellatra.Device
{
	/// <summary>
	/// Prints the screen: "== Activity", the visible views in layout order (indented by depth), lists with their rows,
	/// the open dialogs (last is on top), then toasts, outside intents, mails handed to the mail app, notifications
	/// and crashes that are new.
	/// </summary>
	internal sealed class ScreenPrinter
	{
		/// <summary>Rows printed per list.</summary>
		public const int MaxRows = 50;

		/// <summary>Spinners with at most this many items list them on their line.</summary>
		public const int MaxSpinnerItems = 12;

		private readonly TextWriter output;
		private readonly DialogStack dialogs;
		private readonly DeviceLog log;
		private readonly Dictionary<int, string> notificationsShown = new Dictionary<int, string>();
		private int toastsShown;
		private int intentsShown;
		private int mailsShown;
		private int crashesShown;
		private int warningsLogged;

		public ScreenPrinter(TextWriter output, DialogStack dialogs, DeviceLog log)
		{
			this.output = output;
			this.dialogs = dialogs;
			this.log = log;
		}

		public void Print()
		{
			var top = StandInHost.TopActivity;
			Line(0, "== " + (top == null ? "(no activity)" : top.GetType().Name));
			if (top != null)
				PrintChildren(top.ContentRoot, 0);
			foreach (var dialog in dialogs.Open())
			{
				if (dialog is Dialog android)
					PrintDialog(android);
				else
					PrintRequest((DialogRequest)dialog);
			}
			PrintRecords();
		}

		// --- views ---

		/// <summary>The views of a window, without its root frame.</summary>
		private void PrintChildren(View root, int depth)
		{
			if (root is ViewGroup group)
				foreach (var child in group.Children.ToList())
					PrintTree(child, depth);
		}

		private void PrintTree(View view, int depth)
		{
			if (view == null)
				return;
			var id = IdName(view);
			var text = (view as TextView)?.Text;
			// A phone draws nothing for a view that is not Visible, but here such a view is still
			// printed and marked [hidden] when it has an id or text.
			if (view.Visibility != ViewStates.Visible)
			{
				if (id != null || !string.IsNullOrEmpty(text))
					Line(depth, Describe(view, id) + " [hidden]");
				return;
			}
			switch (view)
			{
				case Spinner spinner:
					Line(depth, Describe(view, id) + SpinnerState(spinner));
					return;
				case AdapterView list:
					PrintList(list, id, depth);
					return;
				case DatePicker _:
				case TimePicker _:
					Line(depth, Describe(view, id));
					return;
				case ViewGroup group:
					int childDepth = depth;
					if (id != null)
					{
						Line(depth, Describe(view, id));
						childDepth++;
					}
					foreach (var child in group.Children.ToList())
						PrintTree(child, childDepth);
					return;
				default:
					if (id != null || !string.IsNullOrEmpty(text) || view is EditText || view is CompoundButton)
						Line(depth, Describe(view, id));
					return;
			}
		}

		/// <summary>One view: "id Type "text" (hint) [flags]".</summary>
		private static string Describe(View view, string id)
		{
			var line = (id ?? "-") + " " + ShortType(view.GetType());
			switch (view)
			{
				case TextView text:
					line += " " + Quote(Shown(text));
					if (string.IsNullOrEmpty(text.Text) && !string.IsNullOrEmpty(text.Hint))
						line += " (" + OneLine(text.Hint) + ")";
					if (text is CompoundButton compound)
						line += compound.Checked ? " [checked]" : " [unchecked]";
					if (text is EditText && text.IsPasswordInput)
						line += " [password]";
					break;
				case DatePicker date:
					line += " " + date.DateTime.ToString("yyyy-MM-dd");
					break;
				case TimePicker time:
					line += " " + time.Hour.ToString("00") + ":" + time.Minute.ToString("00");
					break;
				case ProgressBar progress:
					line += progress.Indeterminate ? " (busy)" : " " + progress.Progress + "/" + progress.Max;
					break;
				default:
					if (!string.IsNullOrEmpty(view.ContentDescription))
						line += " " + Quote(view.ContentDescription);
					break;
			}
			if (!view.Enabled)
				line += " [disabled]";
			return line;
		}

		private void PrintList(AdapterView list, string id, int depth)
		{
			int count = list.Count;
			Line(depth, Describe(list, id) + " (" + count + (count == 1 ? " row)" : " rows)"));
			var adapter = list.RawAdapter as IListAdapter;
			int shown = Math.Min(list.ChildCount, MaxRows);
			for (int i = 0; i < shown; i++)
			{
				var texts = new List<string>();
				RowTexts(list.GetChildAt(i), texts);
				var line = "[" + i + "] " + string.Join(" | ", texts);
				if (adapter != null && i < adapter.Count && !adapter.IsEnabled(i))
					line += " [disabled]";
				Line(depth + 1, line.TrimEnd());
			}
			if (list.ChildCount > shown)
				Line(depth + 1, "... " + (list.ChildCount - shown) + " more");
		}

		/// <summary>The visible texts of a row, in layout order; check boxes as [x] / [ ].</summary>
		internal static void RowTexts(View view, List<string> texts)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				return;
			if (view is CompoundButton compound)
				texts.Add((compound.Checked ? "[x]" : "[ ]") + (string.IsNullOrEmpty(compound.Text) ? string.Empty : " " + OneLine(compound.Text)));
			else if (view is TextView text)
			{
				if (!string.IsNullOrEmpty(text.Text))
					texts.Add(OneLine(Shown(text)));
			}
			else if (view is ViewGroup group)
			{
				foreach (var child in group.Children.ToList())
					RowTexts(child, texts);
			}
		}

		private static string SpinnerState(Spinner spinner)
		{
			var selected = new List<string>();
			RowTexts(spinner.SelectedView, selected);
			var state = " " + Quote(string.Join(" | ", selected));
			int count = spinner.Count;
			if (count == 0)
				return state + " (no items)";
			state += " (item " + spinner.SelectedItemPosition + " of " + count;
			if (count <= MaxSpinnerItems)
				state += ": " + string.Join(" | ", spinner.ItemTexts().Select(OneLine));
			return state + ")";
		}

		// --- dialogs ---

		private void PrintDialog(Dialog dialog)
		{
			var parts = new List<string>();
			if (!string.IsNullOrEmpty(dialog.Title))
				parts.Add(Quote(dialog.Title));
			var alert = dialog as AlertDialog;
			if (!string.IsNullOrEmpty(alert?.Message))
				parts.Add(Quote(alert.Message));
			if (dialog.GetType() != typeof(AlertDialog))
				parts.Add("(" + ShortType(dialog.GetType()) + ")");
			if (dialog is global::Android.App.ProgressDialog progress)
				parts.Add(progress.Indeterminate ? "(busy)" : progress.Progress + "/" + progress.Max);
			Line(0, Joined("-- dialog:", parts));
			if (alert?.Items != null)
			{
				for (int i = 0; i < alert.Items.Count; i++)
					Line(1, "[" + i + "] " + OneLine(alert.Items[i]) + (i == alert.CheckedItem ? " [checked]" : string.Empty));
			}
			PrintChildren(dialog.ContentRoot, 1);
			if (alert != null && alert.ButtonTypes.Count > 0)
				Line(1, "buttons: " + string.Join(" | ", alert.ButtonTypes.Select(b => b.ToString().ToLowerInvariant() + " " + Quote(alert.ButtonText(b)))));
		}

		private void PrintRequest(DialogRequest request)
		{
			var parts = new List<string>();
			if (!string.IsNullOrEmpty(request.Title))
				parts.Add(Quote(request.Title));
			if (!string.IsNullOrEmpty(request.Message))
				parts.Add(Quote(request.Message));
			if (request.Kind == DialogKind.Prompt && dialogs.TypedText(request) is string typed)
				parts.Add("text " + Quote(typed));
			var buttons = new[] { request.OkText, request.CancelText }.Where(b => b != null).ToList();
			if (buttons.Count > 0)
				parts.Add("[" + string.Join(" | ", buttons) + "]");
			Line(0, Joined("-- " + request.Kind.ToString().ToLowerInvariant() + ":", parts));
			for (int i = 0; i < request.Options.Count; i++)
				Line(1, "[" + i + "] " + OneLine(request.Options[i]));
		}

		// --- records ---

		private void PrintRecords()
		{
			var toasts = StandInHost.Toasts;
			// Unlike a phone, where a toast shows for a short time, each toast here, like each
			// intent, mail and crash below, appears in exactly one print. Its counter is the index
			// of the first record not yet printed.
			for (; toastsShown < toasts.Count; toastsShown++)
				Line(0, "-- toast: " + OneLine(toasts[toastsShown]));

			var intents = StandInHost.OutsideIntents;
			for (; intentsShown < intents.Count; intentsShown++)
				Line(0, "-- intent: " + DescribeIntent(intents[intentsShown]));

			var mails = (Plugin.Messaging.CrossMessaging.Current?.EmailMessenger as Plugin.Messaging.EmailTask)?.Sent;
			for (; mails != null && mailsShown < mails.Count; mailsShown++)
				Line(0, "-- mail: " + DescribeMail(mails[mailsShown]));

			var posted = StandInHost.Notifications;
			foreach (var gone in notificationsShown.Keys.Where(k => !posted.ContainsKey(k)).ToList())
				notificationsShown.Remove(gone);
			foreach (var entry in posted.OrderBy(p => p.Key))
			{
				var text = OneLine(entry.Value.ToString());
				if (notificationsShown.TryGetValue(entry.Key, out var before) && before == text)
					continue;
				notificationsShown[entry.Key] = text;
				Line(0, "-- notification #" + entry.Key + ": " + text);
			}

			var crashes = StandInHost.Crashes;
			for (; crashesShown < crashes.Count; crashesShown++)
			{
				var crash = Unwrap(crashes[crashesShown]);
				log.Note("crash: " + crashes[crashesShown]);
				Line(0, "!! crash: " + crash.GetType().FullName + ": " + OneLine(crash.Message));
				// The first frame of the app's (or a stand-in's) code; the first frame at all when there is none.
				var frames = (crash.StackTrace ?? string.Empty).Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
				var frame = frames.FirstOrDefault(f => !f.StartsWith("at System.") && !f.StartsWith("at Microsoft.")) ?? frames.FirstOrDefault();
				if (frame != null)
					Line(1, frame);
			}

			var warnings = StandInHost.Warnings;
			for (; warningsLogged < warnings.Count; warningsLogged++)
				log.Note("warning: " + warnings[warningsLogged]);
		}

		private static string DescribeIntent(OutsideIntent outside)
		{
			var intent = outside.Intent;
			var parts = new List<string> { intent.Action ?? "-" };
			if (intent.Data != null)
				parts.Add(intent.Data.ToString());
			if (intent.Type != null)
				parts.Add("type=" + intent.Type);
			if (intent.ComponentType != null)
				parts.Add("cmp=" + intent.ComponentType.FullName);
			var extras = intent.Extras;
			if (extras != null && !extras.IsEmpty)
				parts.Add("{" + string.Join(", ", extras.KeySet().OrderBy(k => k, StringComparer.Ordinal).Select(k => k + "=" + ExtraValue(extras, k))) + "}");
			if (outside.WantsResult && !outside.Answered)
				parts.Add("(waiting for result)");
			return OneLine(string.Join(" ", parts));
		}

		/// <summary>A mail the app handed to the mail app (Plugin.Messaging): its composer would open with it.</summary>
		private static string DescribeMail(Plugin.Messaging.IEmailMessage mail)
		{
			var parts = new List<string> { "to " + string.Join(", ", mail.To) };
			if (mail.Cc.Count > 0)
				parts.Add("cc " + string.Join(", ", mail.Cc));
			parts.Add("\"" + mail.Subject + "\"");
			if (mail.Attachments.Count > 0)
				parts.Add("attachments [" + string.Join(", ", mail.Attachments.Select(a => a.FileName)) + "]");
			return OneLine(string.Join(" ", parts));
		}

		private static string ExtraValue(global::Android.OS.Bundle extras, string key)
		{
			var array = extras.GetStringArray(key);
			if (array != null)
				return "[" + string.Join(", ", array) + "]";
			return extras.Get(key)?.ToString() ?? "null";
		}

		private static Exception Unwrap(Exception ex)
		{
			while (true)
			{
				if (ex is TargetInvocationException && ex.InnerException != null)
					ex = ex.InnerException;
				else if (ex is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
					ex = aggregate.InnerExceptions[0];
				else
					return ex;
			}
		}

		// --- helpers ---

		/// <summary>The id name of a view as in the layout (login_button), or null for none or a generated id.</summary>
		internal static string IdName(View view)
		{
			if (view.Id == -1 || view.Id == 0)
				return null;
			try
			{
				return view.Resources.GetResourceEntryName(view.Id);
			}
			catch (global::Android.Content.Res.Resources.NotFoundException)
			{
				return null;
			}
		}

		internal static string ShortType(Type type)
		{
			var name = type.Name;
			int tick = name.IndexOf('`');
			return tick < 0 ? name : name.Substring(0, tick);
		}

		/// <summary>The text as the screen shows it: a password field shows one '*' per character.</summary>
		private static string Shown(TextView text) => text is EditText && text.IsPasswordInput ? new string('*', text.Text.Length) : text.Text;

		/// <summary>"head part / part", quoted parts joined by " / ", the others by a space.</summary>
		private static string Joined(string head, List<string> parts)
		{
			var line = head;
			for (int i = 0; i < parts.Count; i++)
				line += (i > 0 && parts[i].StartsWith("\"") && parts[i - 1].StartsWith("\"") ? " / " : " ") + parts[i];
			return line;
		}

		private static string Quote(string text) => "\"" + OneLine(text ?? string.Empty) + "\"";

		private static string OneLine(string text) => (text ?? string.Empty).Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");

		private void Line(int depth, string text) => output.WriteLine(new string(' ', depth * 2) + text);
	}
}
