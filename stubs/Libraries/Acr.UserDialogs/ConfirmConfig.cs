// Stand-in for Acr.UserDialogs' ConfirmConfig (not served here).
using System;

namespace Acr.UserDialogs
{
	public class ConfirmConfig
	{
		public string Message { get; set; }
		public string OkText { get; set; }
		public Action<bool> OnConfirm { get; set; }
	}
}
