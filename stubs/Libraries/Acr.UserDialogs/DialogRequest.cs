// Part of the Acr.UserDialogs stand-in (not served here): one dialog the app has open. Nothing is drawn;
// the host reads it from UserDialogs.Open and answers it with Answer (OK/Cancel, typed text) or Pick (an option).
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
	public class DialogRequest
	{
		private readonly Action<bool, string> _onAnswer;
		private readonly Action<int> _onPick;

		internal DialogRequest(DialogKind kind, string title, string message, string okText, string cancelText,
			IList<string> options, Action<bool, string> onAnswer, Action<int> onPick)
		{
			Kind = kind;
			Title = title;
			Message = message;
			OkText = okText;
			CancelText = cancelText;
			Options = new List<string>(options ?? new string[0]).AsReadOnly();
			_onAnswer = onAnswer;
			_onPick = onPick;
		}

		public DialogKind Kind { get; private set; }
		public string Title { get; private set; }
		public string Message { get; private set; }
		/// <summary>Text of the OK button (alert, confirm, prompt); null where there is none.</summary>
		public string OkText { get; private set; }
		/// <summary>Text of the Cancel button (confirm, prompt); null where there is none.</summary>
		public string CancelText { get; private set; }
		/// <summary>Texts of the options of an action sheet, in order; empty for other kinds.</summary>
		public IReadOnlyList<string> Options { get; private set; }

		/// <summary>
		/// Closes the dialog as the user would: ok true presses OK, false presses Cancel (or Back). For a prompt,
		/// text is what was typed. An alert is acknowledged either way; an action sheet is dismissed without an option.
		/// </summary>
		public void Answer(bool ok, string text = null)
		{
			if (Kind == DialogKind.Loading)
				throw new InvalidOperationException("A loading dialog cannot be answered; the app hides it.");

			Close();
			if (_onAnswer != null)
				_onAnswer(ok, text);
		}

		/// <summary>Picks option number <paramref name="option"/> (from 0) of an action sheet and runs its action.</summary>
		public void Pick(int option)
		{
			if (Kind != DialogKind.ActionSheet)
				throw new InvalidOperationException("Only an action sheet has options to pick; this is a " + Kind + " dialog.");
			if (option < 0 || option >= Options.Count)
				throw new ArgumentOutOfRangeException("option", option, "The action sheet has " + Options.Count + " options.");

			Close();
			if (_onPick != null)
				_onPick(option);
		}

		private void Close()
		{
			if (!UserDialogs.Remove(this))
				throw new InvalidOperationException("This dialog is no longer open.");
		}

		public override string ToString()
		{
			return Kind + ": " + (Title ?? "") + (string.IsNullOrEmpty(Message) ? "" : " - " + Message);
		}
	}
}
