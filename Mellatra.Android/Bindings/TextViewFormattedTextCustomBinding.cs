/*
 * Binding that renders an HTML string: null or empty values leave the current text unchanged.
 * Other values are parsed with Html.FromHtml and set as formatted text, and any exception is
 * logged and rethrown.
 */
using System;

using Android.Text;
using Android.Widget;

using Cirrious.MvvmCross.Binding.Droid.Target;

using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;

namespace Mellatra.Android.Bindings
{
	public class TextViewFormattedTextCustomBinding : MvxAndroidTargetBinding
	{
		public TextViewFormattedTextCustomBinding(TextView target) : base(target) { }

		protected override void SetValueImpl(object target, object value)
		{
			TextView textView = (TextView)target;

			try
			{
				if (textView == null)
					return;

				// A value that is not a string fails this cast; the exception is logged below and
				// rethrown.
				if(String.IsNullOrEmpty((string)value))
					return;
				
				var spanned = global::Android.Text.Html.FromHtml((string)value);
				if(spanned != null)
					textView.TextFormatted = spanned;
				
			}
			catch (Exception ex)
			{
				MvxTrace.Error(ex.ToLongString());
				throw;
			}
		}

		public override Type TargetType
		{
			get { return typeof(string); }
		}
	}
}
