// Stand-in for Mono.Android (Xamarin.Android): Android.Text.Method (key listeners, movement methods).
using System.Linq;
using Android.Runtime;

namespace Android.Text.Method
{
	public interface IKeyListener : IJavaObject
	{
		InputTypes InputType { get; }
	}

	public interface IMovementMethod : IJavaObject
	{
	}

	/// <summary>Accepts only the given characters; text set by the user is filtered through it.</summary>
	public class DigitsKeyListener : Java.Lang.Object, IKeyListener
	{
		private DigitsKeyListener(string accepted)
		{
			Accepted = accepted;
		}

		public string Accepted { get; }

		public InputTypes InputType => Accepted.Any(char.IsLetter) ? InputTypes.ClassText : InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;

		public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted ?? "0123456789");

		internal string Filter(string text) => new string(text.Where(c => Accepted.IndexOf(c) >= 0).ToArray());
	}

	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();
	}
}
