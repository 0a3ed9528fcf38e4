/*
 * Declares a single callback, OnCreateClicked, for listeners of a create click.
 */
namespace Mellatra.Android.Activities.AssetTag
{
	public interface IListenCreateClick
	{
		void OnCreateClicked();
	}
}
