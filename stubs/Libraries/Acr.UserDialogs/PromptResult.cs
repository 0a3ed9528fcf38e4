// Stand-in for Acr.UserDialogs' PromptResult (not served here): whether OK was pressed and the text typed.
namespace Acr.UserDialogs
{
	public class PromptResult
	{
		public PromptResult(bool ok, string text)
		{
			Ok = ok;
			Text = text;
		}

		public bool Ok { get; private set; }
		public string Text { get; private set; }
	}
}
