// Stand-in for Mono.Android (Xamarin.Android): Java.Interop (namespace the app imports).
namespace Java.Interop
{
	public static class JavaObjectExtensions
	{
	}
}
