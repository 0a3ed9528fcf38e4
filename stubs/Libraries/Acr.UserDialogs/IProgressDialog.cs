// Stand-in for Acr.UserDialogs' IProgressDialog (not served here): a loading dialog that can be shown and hidden.
using System;

namespace Acr.UserDialogs
{
	public interface IProgressDialog : IDisposable
	{
		void Show();
		void Hide();
	}
}
