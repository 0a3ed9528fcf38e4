using System;
using Android.Views;
using LegacyBar.Library.BarActions;

namespace Mellatra.Android.Activities
{
	/// <summary>
	/// A title bar button that runs an action when tapped.
	/// </summary>
	public class TitleBarAction : ActionLegacyBarAction
	{
		private readonly Action action;

		public TitleBarAction(int drawable, Action action)
		{
			Drawable = drawable;
			this.action = action;
		}

		public override void PerformAction(View view)
		{
			// A null action turns the tap into a no-op.
			action?.Invoke();
		}
	}
}
