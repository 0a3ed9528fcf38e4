// Stand-in for Mono.Android (Xamarin.Android): Java.Lang (Object, ICharSequence, String).
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>Root of every Android object. Holds a boxed value when made from a .NET value.</summary>
	public class Object : IJavaObject, IDisposable
	{
		internal object boxed;

		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			// The ownership argument is ignored here, while Xamarin's Java.Lang.Object uses it to
			// decide how the JNI reference is held and released.
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			// Nothing is released here, while in Xamarin Dispose frees the object's JNI reference.
			Dispose(true);
			IsDisposed = true;
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public override string ToString()
		{
			if (boxed != null)
				return Convert.ToString(boxed, CultureInfo.InvariantCulture);
			return base.ToString();
		}

		public override bool Equals(object obj)
		{
			if (boxed != null && obj is Object other && other.boxed != null)
				return boxed.Equals(other.boxed);
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return boxed != null ? boxed.GetHashCode() : base.GetHashCode();
		}

		public static Object Wrap(object value)
		{
			if (value == null)
				return null;
			if (value is Object o)
				return o;
			if (value is string s)
				return new String(s);
			return new Object { boxed = value };
		}

		public static implicit operator Object(int value) => new Object { boxed = value };
		public static implicit operator Object(bool value) => new Object { boxed = value };
		public static implicit operator Object(string value) => value == null ? null : new String(value);

		public static explicit operator int(Object value) => Convert.ToInt32(value.boxed, CultureInfo.InvariantCulture);
		public static explicit operator bool(Object value) => Convert.ToBoolean(value.boxed, CultureInfo.InvariantCulture);
	}

	public interface ICharSequence : IJavaObject, IDisposable, System.Collections.Generic.IEnumerable<char>
	{
		int Length();
		string ToString();
	}

	/// <summary>An immutable character sequence.</summary>
	public sealed class String : Object, ICharSequence
	{
		private readonly string value;

		public String(string value)
		{
			this.value = value ?? string.Empty;
			boxed = this.value;
		}

		public int Length() => value.Length;

		public override string ToString() => value;

		public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
	}
}

namespace Java.Lang
{
	/// <summary>Base of the Java exceptions the app catches.</summary>
	public class Exception : System.Exception
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}

		public void PrintStackTrace()
		{
			System.Console.Error.WriteLine(ToString());
		}
	}
}
