// Stand-in for Mono.Android (Xamarin.Android): Android.Views (keys, motion, windows, menus, enums).
using System;
using System.Collections.Generic;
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
		/// <summary>
		/// Nothing sets Action in this stub, so it always reads Down (0); Android's MotionEvent
		/// carries the action of the touch.
		/// </summary>
		public MotionEventActions Action { get; }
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

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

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

		protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}

	public interface IMenuItem : IJavaObject
	{
		Java.Lang.ICharSequence TitleFormatted { get; }
		bool IsVisible { get; }
		bool IsEnabled { get; }
	}

	public interface IMenu : IJavaObject
	{
		int Size();
		IMenuItem GetItem(int index);
	}

	/// <summary>An options menu: the items an activity adds in OnCreateOptionsMenu.</summary>
	internal sealed class OptionsMenu : Java.Lang.Object, IMenu
	{
		private readonly List<Item> items = new List<Item>();

		public int Size() => items.Count;

		public IMenuItem GetItem(int index) => items[index];

		private sealed class Item : Java.Lang.Object, IMenuItem
		{
			public string Title { get; set; }
			public Java.Lang.ICharSequence TitleFormatted => new Java.Lang.String(Title);
			public bool IsVisible { get; private set; } = true;
			public bool IsEnabled { get; private set; } = true;
			public override string ToString() => Title;
		}
	}
}
