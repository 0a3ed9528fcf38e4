// Stand-in for Mono.Android (Xamarin.Android): Android.Text.Style (the app imports it; spans are not rendered).
namespace Android.Text.Style
{
	public class UnderlineSpan : Java.Lang.Object
	{
	}
}
