/*
 * Backs the screen shown after a successful completion and offers to exit or to create another.
 * Both choices are published as messenger messages, with this view model as the sender, for other
 * code to act on.
 */
using System.Windows.Input;
using Mellatra.Core.Message;
using Mellatra.Core.Infrastructure;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.ViewModels.Communication
{
	public class CreateCompleteView : BaseViewModel
	{
		public CreateCompleteView (ISystemServices systemServices) : base (systemServices)
		{
		}

		public string NoText
		{
			get { return AppGlobal.Resources.GetString("No"); }
		}

		public string YesText
		{
			get { return AppGlobal.Resources.GetString("Yes"); }
		}

		public string CompletedText
		{
			get { return AppGlobal.Resources.GetString("EmergencySuccessfullyCompleted"); }
		}

		public string CreateAnotherText
		{
			get { return AppGlobal.Resources.GetString("CreateAnother"); }
		}

		public ICommand Exit {
			get {
				return new MvxCommand (() =>  {
					this.systemServices.Messenger.Publish<ExitMessage> (new ExitMessage (this));
				});
			}
		}

		public ICommand CreateAnother {
			get {
				// Each read builds a new command that first asks to close this screen and then
				// publishes RefreshCriteriaMessage.
				return new MvxCommand (() =>  {
					// Close this VM
					this.Close(this);
					this.systemServices.Messenger.Publish<RefreshCriteriaMessage> (new RefreshCriteriaMessage(this));
				});
			}
		}
	}
}
