/*
 * Declares two callbacks, one for each of two selectable pages.
 */
namespace Mellatra.Android.Activities.AssetTag
{
	public interface IListenTabSelection
	{
		void OnSelectedPage1();

		void OnSelectedPage2();
	}
}
