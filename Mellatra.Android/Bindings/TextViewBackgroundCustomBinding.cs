using System;

using Android.Widget;

using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace Mellatra.Android.Bindings
{
	public class TextViewBackgroundCustomBinding : MvxAndroidTargetBinding
	{
		protected TextView textView
		{
			get { return (TextView)Target; }
		}

		public TextViewBackgroundCustomBinding(TextView target) : base(target) { }

		protected override void SetValueImpl(object target, object value)
		{
			TextView textView = (TextView)target;

			try
			{
				// Make sure the provided value is a proper type and we can retrieve the resource id from it.
				int resourceId;
				// A value that is not a string or names no drawable leaves the current background
				// unchanged, and only a warning is traced.
				if (!GetResourceId(value, out resourceId))
					return;

				// Set the view's background resource.
				SetViewBackground(textView, resourceId);
			}
			catch (Exception ex)
			{
				MvxTrace.Error(ex.ToLongString());
				// The error is logged here, then rethrown with its original stack so the failure
				// still reaches the caller.
				throw;
			}
		}

		public override Type TargetType
		{
			get { return typeof(string); }
		}

		/// <summary>
		/// Retrieve a resource id for the given value.
		/// </summary>
		/// <param name="value">The assumed string name of the resource.</param>
		/// <param name="resourceId">The retrieved resource id containing the resource.</param>
		/// <returns>True if a resource id was found, otherwise false.</returns>
		private bool GetResourceId(object value, out int resourceId)
		{
			if (!(value is string))
			{
				Cirrious.MvvmCross.Binding.MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' could not be parsed as a valid string identifier", value);
				// -1 is only a placeholder, so callers must check the return value before using
				// it.
				resourceId = -1;
				return false;
			}

			// Retrieve the resource identifier
			var drawableResource = AndroidGlobals.ApplicationContext.Resources.GetIdentifier((string)value, "drawable", AndroidGlobals.ApplicationContext.PackageName);
			// GetIdentifier returns 0 when no drawable of that name exists in the package.
			if (drawableResource == 0)
			{
				Cirrious.MvvmCross.Binding.MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' was not a known drawable name", value);
				resourceId = -1;
				return false;
			}

			resourceId = drawableResource;
			return true;
		}

		/// <summary>
		/// Sets the background resource for the provided view.
		/// </summary>
		/// <param name="view">The view to apply the background resource to.</param>
		/// <param name="resourceId">The background resource to apply.</param>
		private void SetViewBackground(TextView view, int resourceId)
		{
			view.SetBackgroundResource(resourceId);
		}
	}
}
