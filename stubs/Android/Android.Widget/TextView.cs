// Stand-in for Mono.Android (Xamarin.Android): Android.Widget.TextView and EditText (text, hint, events, formatting recorded).
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
	public class TextView : View
	{
		private string text = string.Empty;
		private readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
		private IInputFilter[] filters = System.Array.Empty<IInputFilter>();

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal override void ApplyAttributes(IAttributeSet attrs)
		{
			base.ApplyAttributes(attrs);
			if (Attr(attrs, "text") is string t) text = LayoutInflater.ResolveText(t);
			if (Attr(attrs, "hint") is string h) Hint = LayoutInflater.ResolveText(h);
			if (Attr(attrs, "textColor") is string c && ResourceTable.ParseColor(c) is int argb) TextColor = new Color(argb);
			if (Attr(attrs, "textSize") is string size && ResourceTable.ParseDimension(size, Resources.DisplayMetrics) is float px) TextSize = px;
			if (Attr(attrs, "textStyle") is string style && style.Contains("bold")) Typeface = Typeface.DefaultBold;
			if (Attr(attrs, "singleLine") == "true") MaxLines = 1;
			if (Attr(attrs, "maxLines") is string ml && int.TryParse(ml, out var lines)) MaxLines = lines;
			if (Attr(attrs, "maxLength") is string max && int.TryParse(max, out var m)) filters = new IInputFilter[] { new InputFilterLengthFilter(m) };
			if (Attr(attrs, "inputType") is string input) InputType = ParseInputType(input);
			if (Attr(attrs, "password") == "true") InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			if (Attr(attrs, "imeOptions") is string ime) ImeOptions = ParseImeOptions(ime);
			if (Attr(attrs, "digits") is string digits) KeyListener = DigitsKeyListener.GetInstance(digits);
		}

		private static InputTypes ParseInputType(string value)
		{
			InputTypes result = InputTypes.Null;
			foreach (var part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "text": result |= InputTypes.ClassText; break;
					case "textPassword": result |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
					case "textVisiblePassword": result |= InputTypes.ClassText | InputTypes.TextVariationVisiblePassword; break;
					case "textEmailAddress": result |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
					case "textMultiLine": result |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
					case "number": result |= InputTypes.ClassNumber; break;
					case "numberDecimal": result |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
					case "numberSigned": result |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
					case "numberPassword": result |= InputTypes.ClassNumber | InputTypes.NumberVariationPassword; break;
					case "phone": result |= InputTypes.ClassPhone; break;
					case "datetime":
					case "date":
					case "time": result |= InputTypes.ClassDatetime; break;
				}
			}
			return result;
		}

		private static ImeAction ParseImeOptions(string value)
		{
			switch (value.Split('|')[0].Trim())
			{
				case "actionDone": return ImeAction.Done;
				case "actionNext": return ImeAction.Next;
				case "actionGo": return ImeAction.Go;
				case "actionSearch": return ImeAction.Search;
				case "actionSend": return ImeAction.Send;
				default: return ImeAction.Unspecified;
			}
		}

		// --- text ---

		public string Text
		{
			get => text;
			set => SetText(value);
		}

		public ICharSequence TextFormatted
		{
			// This stub returns a plain string built from the text, so any spans set through the
			// setter are lost, unlike Android, which returns the spanned text it keeps.
			get => new Java.Lang.String(text);
			set
			{
				SetText(value?.ToString());
				htmlLinks = value as Android.Text.SpannableString;
			}
		}

		private Android.Text.SpannableString htmlLinks;


		/// <summary>Sets the text, through the input filters, and tells the watchers as Android does.</summary>
		public virtual void SetText(string value)
		{
			value = value ?? string.Empty;
			foreach (var filter in filters)
			{
				var replaced = filter.FilterFormatted(new Java.Lang.String(value), 0, value.Length, new SpannableString(string.Empty), 0, 0);
				if (replaced != null)
					value = replaced.ToString();
			}
			var old = text;
			var oldSeq = new Java.Lang.String(old);
			foreach (var w in watchers.ToArray())
				w.BeforeTextChanged(oldSeq, 0, old.Length, value.Length);
			BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
			text = value;
			var newSeq = new Java.Lang.String(value);
			foreach (var w in watchers.ToArray())
				w.OnTextChanged(newSeq, 0, old.Length, value.Length);
			TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
			var editable = new SpannableStringBuilder(value);
			foreach (var w in watchers.ToArray())
				w.AfterTextChanged(editable);
			AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
		}

		public int Length() => text.Length;

		/// <summary>
		/// This stub counts only newline-separated lines, so "a\nb" gives 2 whatever the width,
		/// unlike Android, which counts the lines of the laid-out text, where wrapping adds lines
		/// and no layout yet gives 0.
		/// </summary>
		public int LineCount => text.Length == 0 ? 0 : text.Split('\n').Length;

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public void AddTextChangedListener(ITextWatcher watcher)
		{
			if (watcher != null)
				watchers.Add(watcher);
		}

		public void SetFilters(IInputFilter[] filters) => this.filters = filters ?? System.Array.Empty<IInputFilter>();


		public string Hint { get; set; }

		// --- editing ---

		public InputTypes InputType { get; set; } = InputTypes.ClassText;

		/// <summary>True when the text is a password (shown masked).</summary>
		public bool IsPasswordInput =>
			(InputType & InputTypes.TextVariationVisiblePassword) == InputTypes.TextVariationPassword ||
			(InputType & InputTypes.ClassNumber) != 0 && (InputType & InputTypes.NumberVariationPassword) != 0;

		private IKeyListener keyListener;

		public IKeyListener KeyListener
		{
			get => keyListener;
			set
			{
				keyListener = value;
				if (value != null)
					InputType = value.InputType;
			}
		}

		/// <summary>Text as typed by the user: filtered by the key listener (e.g. digits only), then set.</summary>
		public void Type(string typed)
		{
			if (keyListener is DigitsKeyListener digits)
				typed = digits.Filter(typed ?? string.Empty);
			SetText(typed);
		}

		public IMovementMethod MovementMethod { get; set; }

		public ImeAction ImeOptions { get; set; }

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}

		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>The keyboard's action key (Done, Next, ...) was pressed in this field.</summary>
		public virtual void OnEditorAction(ImeAction actionCode)
		{
			var args = new EditorActionEventArgs(true, actionCode, null);
			// When no handler is attached, or the handler clears Handled, nothing more happens in
			// this stub, unlike Android, whose TextView then does its default, such as moving
			// focus for Next or closing the keyboard for Done.
			if (EditorAction != null)
			{
				EditorAction(this, args);
				if (args.Handled)
					return;
			}
		}

		// --- appearance (recorded) ---

		public Color TextColor { get; private set; } = Color.Black;

		public int CurrentTextColor => TextColor.ToArgb();

		public void SetTextColor(Color color) => TextColor = color;

		public float TextSize { get; set; } = 28f;

		public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Resources.DisplayMetrics);

		public Typeface Typeface { get; set; } = Typeface.Default;

		public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

		public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

		public TextUtils.TruncateAt? Ellipsize { get; set; }

		public int MaxLines { get; set; } = int.MaxValue;

		public void SetMaxLines(int maxLines) => MaxLines = maxLines;

		/// <summary>
		/// This stub sets only MaxLines, unlike Android, where setLines fixes both the minimum and
		/// the maximum height to that many lines.
		/// </summary>
		public void SetLines(int lines) => MaxLines = lines;

		public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

		public PaintFlags PaintFlags { get; set; }

		/// <summary>
		/// The call is ignored here and no text color, size or style changes, unlike Android, which
		/// applies the attributes of the given style resource.
		/// </summary>
		public void SetTextAppearance(Context context, int resId) { }

		public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) =>
			CompoundDrawables = new[] { left, top, right, bottom };

		public Android.Text.Util.MatchOptions LinkifyMask { get; internal set; }

		/// <summary>A tap on a text with links (Linkify, or HTML anchors shown with LinkMovementMethod) and no click handler opens its first link, as the link's span does.</summary>
		public override bool PerformClick()
		{
			if (base.PerformClick())
				return true;
			var url = Android.Text.Util.Linkify.FirstLink(text, LinkifyMask);
			if (MovementMethod is Android.Text.Method.LinkMovementMethod && htmlLinks != null && htmlLinks.ToString() == text && htmlLinks.Urls.Count > 0)
				url = htmlLinks.Urls[0];
			if (url == null)
				return false;
			Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
			return true;
		}

		public override string ToString() => base.ToString() + " \"" + text + "\"";
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Focusable = true;
			FocusableInTouchMode = true;
		}

		public int SelectionStart { get; private set; }

		public int SelectionEnd { get; private set; }

		public void SetSelection(int index) => SetSelection(index, index);

		public void SetSelection(int start, int stop)
		{
			if (start < 0 || stop > Text.Length)
				throw new IndexOutOfRangeException("setSelection " + start + ", " + stop + " out of bounds of length " + Text.Length);
			SelectionStart = start;
			SelectionEnd = stop;
		}

		public override void SetText(string value)
		{
			base.SetText(value);
			SelectionStart = SelectionEnd = Math.Min(SelectionEnd, Text.Length);
		}
	}
}
