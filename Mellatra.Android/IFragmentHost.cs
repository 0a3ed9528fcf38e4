using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Android
{
	/// <summary>
	/// An activity that shows the views of its registered view models as fragments.
	/// </summary>
	public interface IFragmentHost
	{
		/// <summary>
		/// Shows the view for the request; the result reports the outcome.
		/// </summary>
		bool Show(MvxViewModelRequest request);

		void Exit();
	}
}
