// Stand-in for Acr.UserDialogs' ActionSheetConfig (not served here).
using System.Collections.Generic;

namespace Acr.UserDialogs
{
	public class ActionSheetConfig
	{
		public string Title { get; set; }
		public List<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
	}
}
