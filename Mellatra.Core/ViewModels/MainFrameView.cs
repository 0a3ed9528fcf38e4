/*
 * Top-level view model that only navigates. One method opens the communication list and the other
 * opens the criteria view, both with no parameters. The base ShowViewModel stamps each request
 * with this instance's type and id.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Employees.Api;
using Cirrious.MvvmCross.ViewModels;
using Serilog;
using Mellatra.Core.ViewModels.Communication;

namespace Mellatra.Core.ViewModels
{
	public class MainFrameView : BaseViewModel
	{
		private string title;

		public MainFrameView(ISystemServices systemServices)
			: base(systemServices)
		{}

        public void ShowCommunicationList()
        {
            ShowViewModel<CommunicationListView>();
		}
        public void ShowCreateCommunicationWizard()
        {
            ShowViewModel<CriteriaView>();
        }
	}
}
