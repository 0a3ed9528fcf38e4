// Stand-in for Mono.Android (Xamarin.Android): Java.Interop (casts between Android object types).
using Android.Runtime;

namespace Java.Interop
{
	public static class JavaObjectExtensions
	{
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			return instance as TResult;
		}
	}
}
