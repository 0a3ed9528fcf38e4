/*
 * Backs a confirmation screen whose Confirm command closes this view model and then publishes an
 * ExitMessage through the messenger held by the system services, so subscribers react only after
 * the screen has gone.
 */
using System.Windows.Input;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels.Inspection.Create
{
    public class CreateConfirmationViewModel : BaseViewModel
    {
        public CreateConfirmationViewModel(ISystemServices systemServices)
        {
            _systemServices = systemServices;
        }

        public ICommand Confirm
        {
            get { return new MvxCommand(() =>
            {
                Close(this);
                _systemServices.Messenger.Publish(new ExitMessage(this));
            });  }
        }
    }
}
