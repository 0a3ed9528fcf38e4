// Stand-in for LegacyBar: a title bar with a title and action buttons.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace LegacyBar.Library.BarActions
{
	/// <summary>An action button of the bar: an icon and what a tap does.</summary>
	public abstract class ActionLegacyBarAction : Java.Lang.Object
	{
		public int Drawable { get; set; }

		public abstract void PerformAction(View view);
	}
}

namespace LegacyBar.Library.Bar
{
	using global::LegacyBar.Library.BarActions;

	public class LegacyBar : RelativeLayout
	{
		private readonly TextView title;
		private readonly LinearLayout actions;
		private readonly List<ActionLegacyBarAction> actionList = new List<ActionLegacyBarAction>();

		public LegacyBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			title = new TextView(context) { Id = Android.Content.Res.ResourceTable.IdOf("Id", "actionbar_title") };
			actions = new LinearLayout(context) { Id = Android.Content.Res.ResourceTable.IdOf("Id", "actionbar_actions") };
			AddView(title);
			AddView(actions);
		}

		public string Title
		{
			get => title.Text;
			set => title.Text = value;
		}

		/// <summary>A background color given as a raw resource id (Resource.Color).</summary>
		public int BackgroundColorRaw
		{
			get => backgroundColorRaw;
			set
			{
				backgroundColorRaw = value;
				SetBackgroundColor(Resources.GetColor(value));
			}
		}

		private int backgroundColorRaw;

		public int ActionCount => actionList.Count;

		public void AddAction(ActionLegacyBarAction action)
		{
			if (action == null)
				return;
			// The library's own ids are merged into the app's Resource.Id, as on Android.
			var button = new ImageButton(Context) { Id = Android.Content.Res.ResourceTable.IdOf("Id", "actionbar_item") };
			button.SetImageResource(action.Drawable);
			button.Tag = action;
			button.Click += (s, e) => action.PerformAction(button);
			actionList.Add(action);
			actions.AddView(button);
		}

		public void RemoveAction(ActionLegacyBarAction action)
		{
			int index = actionList.IndexOf(action);
			if (index < 0)
				return;
			actionList.RemoveAt(index);
			actions.RemoveViewAt(index);
		}

		public void RemoveAllActions()
		{
			actionList.Clear();
			actions.RemoveAllViews();
		}
	}
}
