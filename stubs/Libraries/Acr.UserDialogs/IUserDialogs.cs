// Stand-in for Acr.UserDialogs' IUserDialogs (not served here): the dialogs the app asks for.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
	public interface IUserDialogs
	{
		void Alert(string message, string title = null, string okText = null);
		void Alert(AlertConfig config);
		Task AlertAsync(string message, string title = null, string okText = null);
		void Confirm(ConfirmConfig config);
		Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
		Task<PromptResult> PromptAsync(string message);
		void ActionSheet(ActionSheetConfig config);
		IProgressDialog Loading(string title = null);
	}
}
