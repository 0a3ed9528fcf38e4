/*
 * Declares one object bundling the common services: resources, colour theme, formatting, messenger
 * and dialogs, plus the user, online state and selected property.
 */
using Acr.UserDialogs;
using Mellatra.Core.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Mellatra.Core.Infrastructure
{
   public interface ISystemServices
    {
        IResourceProvider Resources { get; }
        
        IColorThemeProvider ColorThemeProvider {get;}

        IDataFormattingAspectService DataFormattingProvider {get;}

        IMvxMessenger Messenger { get; }
        IUserDialogs UserDialogService { get; }

        UserInfo User { get; }
        bool IsOnline { get; }
        int SelectedPropertyId { get; set; }
    }
}
