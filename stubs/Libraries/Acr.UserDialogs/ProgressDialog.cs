// Part of the Acr.UserDialogs stand-in (not served here): a loading dialog, listed in UserDialogs.Open while shown.
namespace Acr.UserDialogs
{
	public class ProgressDialog : IProgressDialog
	{
		private readonly DialogRequest _request;

		public ProgressDialog(string title)
		{
			_request = new DialogRequest(DialogKind.Loading, title ?? "Loading", null, null, null, null, null, null);
		}

		public void Show()
		{
			UserDialogs.Add(_request);
		}

		public void Hide()
		{
			UserDialogs.Remove(_request);
		}

		public void Dispose()
		{
			Hide();
		}
	}
}
