// Stand-in for Mono.Android (Xamarin.Android): Android.Views (keys, motion, windows, menus, enums).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Left = 3,
		Right = 5,
		Top = 48,
		Bottom = 80,
		CenterVertical = 16,
		CenterHorizontal = 1,
		Center = 17,
		Start = 8388611,
		End = 8388613,
		FillHorizontal = 7,
		FillVertical = 112,
		Fill = 119,
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0,
		StateUnchanged = 1,
		StateHidden = 2,
		StateAlwaysHidden = 3,
		StateVisible = 4,
		StateAlwaysVisible = 5,
		AdjustResize = 16,
		AdjustPan = 32,
		AdjustNothing = 48,
	}

	public enum WindowFeatures
	{
		OptionsPanel = 0,
		NoTitle = 1,
		Progress = 2,
		LeftIcon = 3,
		RightIcon = 4,
		IndeterminateProgress = 5,
		ContextMenu = 6,
		CustomTitle = 7,
		ActionBar = 8,
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		LayoutNoLimits = 0x200,
		Fullscreen = 0x400,
		Secure = 0x2000,
	}

	public enum Keycode
	{
		Unknown = 0,
		Back = 4,
		Enter = 66,
		Menu = 82,
		Search = 84,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
		Multiple = 2,
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	[Flags]
	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
		Outside = 4,
		Mask = 255,
	}

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action, float x, float y)
		{
			Action = action;
			RawX = x;
			RawY = y;
		}

		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
		public float RawX { get; }
		public float RawY { get; }
		public float GetX() => RawX;
		public float GetY() => RawY;
	}

	public class InflateException : Exception
	{
		public InflateException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	/// <summary>An activity's or dialog's window: flags, size and soft-input mode are recorded.</summary>
	public class Window : Java.Lang.Object
	{
		private readonly Func<View> decor;

		internal Window(Func<View> decor)
		{
			this.decor = decor;
		}

		public WindowManagerFlags Flags { get; private set; }

		public int LayoutWidth { get; private set; } = ViewGroup.LayoutParams.MatchParent;

		public int LayoutHeight { get; private set; } = ViewGroup.LayoutParams.MatchParent;

		public View DecorView => decor();

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

		public void SetLayout(int width, int height)
		{
			LayoutWidth = width;
			LayoutHeight = height;
		}

	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper()
		{
		}

		public ContextThemeWrapper(Context context, int themeResId) : base(context)
		{
			SetTheme(themeResId);
		}

		protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}

	[Flags]
	public enum ShowAsAction
	{
		Never = 0,
		IfRoom = 1,
		Always = 2,
		WithText = 4,
		CollapseActionView = 8,
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }
		int GroupId { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
		IMenuItem SetTitle(string title);
		IMenuItem SetIcon(int iconRes);
		IMenuItem SetVisible(bool visible);
		IMenuItem SetEnabled(bool enabled);
		void SetShowAsAction(ShowAsAction actionEnum);
	}

	public interface IMenu : IJavaObject
	{
		int Size();
		IMenuItem GetItem(int index);
		IMenuItem FindItem(int id);
		IMenuItem Add(string title);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		void RemoveItem(int id);
		void Clear();
	}

	/// <summary>An options menu: the items an activity adds in OnCreateOptionsMenu.</summary>
	internal sealed class OptionsMenu : Java.Lang.Object, IMenu
	{
		private readonly List<Item> items = new List<Item>();

		public int Size() => items.Count;

		public IMenuItem GetItem(int index) => items[index];

		public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);

		public IMenuItem Add(string title) => Add(0, 0, 0, title);

		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new Item { GroupId = groupId, ItemId = itemId, Title = title };
			items.Add(item);
			return item;
		}

		public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);

		public void Clear() => items.Clear();

		private sealed class Item : Java.Lang.Object, IMenuItem
		{
			public int ItemId { get; set; }
			public int GroupId { get; set; }
			public string Title { get; set; }
			public int IconRes { get; private set; }
			public ShowAsAction ShowAs { get; private set; }
			public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
			public bool IsVisible { get; private set; } = true;
			public bool IsEnabled { get; private set; } = true;
			public IMenuItem SetTitle(string title) { Title = title; return this; }
			public IMenuItem SetIcon(int iconRes) { IconRes = iconRes; return this; }
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
			public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
			public void SetShowAsAction(ShowAsAction actionEnum) => ShowAs = actionEnum;
			public override string ToString() => Title;
		}
	}
}
