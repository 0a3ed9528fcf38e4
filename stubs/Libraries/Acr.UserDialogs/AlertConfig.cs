// Stand-in for Acr.UserDialogs' AlertConfig (not served here).
using System;

namespace Acr.UserDialogs
{
	public class AlertConfig
	{
		public string Message { get; set; }
		public Action OnOk { get; set; }
	}
}
