// Part of the Acr.UserDialogs stand-in (not served here): the default dialog service. It draws nothing; each
// dialog is listed in UserDialogs.Open until the host answers it, which runs the callback or completes the task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	public class UserDialogsImpl : IUserDialogs
	{
		private const string DefaultOkText = "OK";
		private const string DefaultCancelText = "Cancel";

		public void Alert(string message, string title = null, string okText = null)
		{
			ShowAlert(message, title, okText, null);
		}

		public void Alert(AlertConfig config)
		{
			// Only the message and OnOk are used. The config's title and OK text are passed as
			// null, so the alert shows no title and the default OK text, unlike Acr.UserDialogs,
			// which shows both.
			ShowAlert(config.Message, null, null, config.OnOk);
		}

		public Task AlertAsync(string message, string title = null, string okText = null)
		{
			var done = new TaskCompletionSource<bool>();
			ShowAlert(message, title, okText, () => done.TrySetResult(true));
			return done.Task;
		}

		public void Confirm(ConfirmConfig config)
		{
			// The config's title and cancel text are dropped, so Cancel always shows the default
			// text, unlike Acr.UserDialogs.
			ShowConfirm(config.Message, null, config.OkText, null, config.OnConfirm);
		}

		public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
		{
			var done = new TaskCompletionSource<bool>();
			ShowConfirm(message, title, okText, cancelText, ok => done.TrySetResult(ok));
			return done.Task;
		}

		public Task<PromptResult> PromptAsync(string message)
		{
			var done = new TaskCompletionSource<PromptResult>();
			UserDialogs.Add(new DialogRequest(DialogKind.Prompt, null, message, DefaultOkText, DefaultCancelText, null,
				(ok, text) => done.TrySetResult(new PromptResult(ok, text ?? string.Empty)), null));
			return done.Task;
		}

		public void ActionSheet(ActionSheetConfig config)
		{
			var options = (config.Options ?? new List<ActionSheetOption>()).ToList();
			UserDialogs.Add(new DialogRequest(DialogKind.ActionSheet, config.Title, null, null, null,
				options.Select(o => o.Text).ToList(), null,
				index =>
				{
					var action = options[index].Action;
					if (action != null)
						action();
				}));
		}

		public IProgressDialog Loading(string title = null)
		{
			var dialog = new ProgressDialog(title);
			dialog.Show();
			return dialog;
		}

		private static void ShowAlert(string message, string title, string okText, Action onOk)
		{
			UserDialogs.Add(new DialogRequest(DialogKind.Alert, title, message, okText ?? DefaultOkText, null, null,
				(ok, text) =>
				{
					if (onOk != null)
						onOk();
				}, null));
		}

		private static void ShowConfirm(string message, string title, string okText, string cancelText, Action<bool> onConfirm)
		{
			UserDialogs.Add(new DialogRequest(DialogKind.Confirm, title, message, okText ?? DefaultOkText,
				cancelText ?? DefaultCancelText, null,
				(ok, text) =>
				{
					if (onConfirm != null)
						onConfirm(ok);
				}, null));
		}
	}
}
