// Stand-in for Acr.UserDialogs' ActionSheetOption (not served here): a text and the action run when it is picked.
using System;

namespace Acr.UserDialogs
{
	public class ActionSheetOption
	{
		public ActionSheetOption(string text, Action action)
		{
			Text = text;
			Action = action;
		}

		public string Text { get; private set; }
		public Action Action { get; private set; }
	}
}
