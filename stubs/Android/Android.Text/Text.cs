// Stand-in for Mono.Android (Xamarin.Android): Android.Text (watchers, editable text, filters, HTML to plain text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	public interface ISpanned : ICharSequence
	{
	}

	public interface IEditable : ICharSequence
	{
	}

	/// <summary>Text with (ignored) styling: holds plain characters.</summary>
	public class SpannableString : Java.Lang.Object, ISpanned
	{
		protected string text;

		public SpannableString(string text)
		{
			this.text = text ?? string.Empty;
		}

		/// <summary>The targets of the text's links (the href of each anchor of an HTML text), in order.</summary>
		internal List<string> Urls { get; } = new List<string>();

		public int Length() => text.Length;
		public override string ToString() => text;
		public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
	}

	public class SpannableStringBuilder : SpannableString, IEditable
	{
		public SpannableStringBuilder(string text = "") : base(text)
		{
		}
	}

	public interface ITextWatcher : IJavaObject
	{
		void AfterTextChanged(IEditable s);
		void BeforeTextChanged(ICharSequence s, int start, int count, int after);
		void OnTextChanged(ICharSequence s, int start, int before, int count);
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; }
	}

	public interface IInputFilter : IJavaObject
	{
		/// <summary>Returns the text to use instead of <paramref name="source"/>, or null to keep it.</summary>
		ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max)
		{
			Max = max;
		}

		public int Max { get; }

		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = Max - (dest.Length() - (dend - dstart));
			if (keep >= end - start)
				return null;
			if (keep <= 0)
				return new Java.Lang.String(string.Empty);
			// Cuts after keep chars even inside a surrogate pair, where Android's LengthFilter
			// steps back one char so as not to split it.
			return new Java.Lang.String(source.ToString().Substring(start, keep));
		}
	}

	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		TextVariationEmailAddress = 32,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		TextFlagMultiLine = 131072,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		NumberVariationPassword = 16,
	}

	public static class TextUtils
	{
		public enum TruncateAt
		{
			Start,
			Middle,
			End,
			Marquee,
		}
	}

	public enum FromHtmlOptions
	{
		ModeLegacy = 0,
		ModeCompact = 63,
	}

	/// <summary>HTML to plain text: tags dropped, line breaks for br/p/div/li, entities decoded.</summary>
	public static class Html
	{
		public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

		/// <summary>
		/// flags is not read, so both modes put a blank line after p, div and headings, where
		/// Android's compact mode uses a single line break.
		/// </summary>
		public static ISpanned FromHtml(string source, FromHtmlOptions flags)
		{
			if (string.IsNullOrEmpty(source))
				return new SpannableString(string.Empty);
			var urls = Regex.Matches(source, @"<\s*a\s[^>]*href\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase).Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToList();
			var s = Regex.Replace(source, @"\s+", " ");
			s = Regex.Replace(s, @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<\s*li[^>]*>", "\n• ", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<\s*/\s*(p|div|h[1-6])\s*>", "\n\n", RegexOptions.IgnoreCase);
			// All tags are dropped along with their styling, where Android keeps bold, italics,
			// links and the like as spans.
			s = Regex.Replace(s, @"<[^>]*>", string.Empty);
			s = WebUtility.HtmlDecode(s);
			s = Regex.Replace(s, @" *\n *", "\n").Trim(' ', '\n');
			var spanned = new SpannableString(s);
			spanned.Urls.AddRange(urls);
			return spanned;
		}
	}
}
