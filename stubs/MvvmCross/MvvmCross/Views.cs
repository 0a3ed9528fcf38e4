// Stand-in for MvvmCross 3 (Cirrious) MvvmCross.Views: view dispatcher, presenter and the view-model-to-view map.
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.ViewModels;

namespace Cirrious.MvvmCross.Views
{
	/// <summary>What view models navigate through; a platform registers one in Mvx.</summary>
	public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
	{
		bool ShowViewModel(MvxViewModelRequest request);
		bool ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxViewPresenter
	{
		void Show(MvxViewModelRequest request);
		void ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxViewsContainer
	{
	}
}
