// Stand-in for Mono.Android (Xamarin.Android): Android.Content.Intent, IntentFilter, ActivityFlags.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1,
		GrantWriteUriPermission = 0x2,
		ClearTask = 0x8000,
		NoAnimation = 0x10000,
		ReorderToFront = 0x20000,
		ExcludeFromRecents = 0x800000,
		ClearTop = 0x4000000,
		NewTask = 0x10000000,
		SingleTop = 0x20000000,
		NoHistory = 0x40000000,
	}

	/// <summary>A request to start an activity or service, or a broadcast. Explicit intents name a .NET type.</summary>
	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionPick = "android.intent.action.PICK";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraCc = "android.intent.extra.CC";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		private Bundle extras;
		private readonly List<string> categories = new List<string>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		/// <summary>
		/// packageContext is ignored and only the .NET type is kept as the component, where Android
		/// builds the component from the context's package name and the class name.
		/// </summary>
		public Intent(Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public Intent(Intent other)
		{
			Action = other.Action;
			Data = other.Data;
			Type = other.Type;
			Flags = other.Flags;
			ComponentType = other.ComponentType;
			categories.AddRange(other.categories);
			if (other.extras != null)
				extras = new Bundle(other.extras);
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string DataString => Data?.ToString();

		public string Type { get; set; }

		public ActivityFlags Flags { get; set; }

		/// <summary>The activity, service or receiver class an explicit intent names.</summary>
		public Type ComponentType { get; set; }

		public Bundle Extras => extras == null ? null : new Bundle(extras);

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent AddCategory(string category) { categories.Add(category); return this; }

		private Bundle Store => extras ?? (extras = new Bundle());

		public Intent PutExtra(string name, string value) { Store.PutValue(name, value); return this; }
		public Intent PutExtra(string name, int value) { Store.PutValue(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Store.PutValue(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { Store.PutValue(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Store.PutValue(name, value); return this; }

		public void RemoveExtra(string name) => extras?.Remove(name);

		private T Extra<T>(string name, T defaultValue) => extras?.GetValue(name) is T t ? t : defaultValue;

		public string GetStringExtra(string name) => Extra<string>(name, null);
		public int GetIntExtra(string name, int defaultValue) => Extra(name, defaultValue);
		public bool GetBooleanExtra(string name, bool defaultValue) => Extra(name, defaultValue);
		public IParcelable GetParcelableExtra(string name) => Extra<IParcelable>(name, null);

		public override string ToString()
		{
			var parts = new List<string>();
			if (Action != null) parts.Add("act=" + Action);
			if (Data != null) parts.Add("dat=" + Data);
			if (Type != null) parts.Add("typ=" + Type);
			// cmp= shows the .NET type's full name and the extras are printed in full, where
			// Android shows package/class and only notes "(has extras)"; categories and flags are
			// left out here.
			if (ComponentType != null) parts.Add("cmp=" + ComponentType.FullName);
			if (extras != null && !extras.IsEmpty) parts.Add("extras=" + extras);
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		private readonly List<string> actions = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			actions.Add(action);
		}

		public bool HasAction(string action) => actions.Contains(action);
	}

	/// <summary>
	/// The context is ignored and only the type is kept, with none of the package or class names
	/// that Android's ComponentName holds.
	/// </summary>
	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type)
		{
			Type = type;
		}

		public Type Type { get; }
	}
}
