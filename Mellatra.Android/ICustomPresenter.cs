/*
 * Presenter that registers fragment hosts or top activities per type, returning itself for
 * chaining.
 */
using Android.App;
using Cirrious.MvvmCross.Droid.Views;

namespace Mellatra.Android
{
	public interface ICustomPresenter
	{
		IMvxAndroidViewsContainer ViewsContainer { get; }

		ICustomPresenter Register<T>(IFragmentHost host);

		ICustomPresenter RegisterTopActivity<T>(Activity topActivity);
	}
}
