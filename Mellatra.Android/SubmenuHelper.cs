/*
 * Declares SUBMENU, seven named constants from LOGOUT to HELP, nested in a static class.
 */
namespace Mellatra.Android
{
	public static class SubmenuHelper
	{
		public enum SUBMENU
		{
			LOGOUT,
			OVERVIEW,
			MY_WORK,
			CREATE,
			SEARCH,
			SCAN_CODE,
			HELP
		}
	}
}
