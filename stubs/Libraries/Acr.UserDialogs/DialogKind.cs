// Part of the Acr.UserDialogs stand-in (not served here): which kind of dialog a DialogRequest is.
namespace Acr.UserDialogs
{
	public enum DialogKind
	{
		Alert,
		Confirm,
		Prompt,
		ActionSheet,
		Loading
	}
}
