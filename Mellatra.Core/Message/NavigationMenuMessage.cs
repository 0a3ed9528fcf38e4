/*
 * Messenger message that carries a NavigationMenu value as its SelectedMenu payload, set after
 * construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.ViewModels;

namespace Mellatra.Core.Message
{
public class NavigationMenuMessage : MvxMessage
    {
        public NavigationMenuMessage(object sender) : base(sender)
        {

        }

        public NavigationMenu SelectedMenu {get;set;}
    }
}
