/*
 * Builds the app's side menu and turns taps into messenger messages. The constructor stores the
 * services and initial selection, fills the list, and then wires the command, so the list exists
 * before any tap can arrive. Each row has a fixed ID and an action string. OnMenuItemSelected
 * switches on that string to publish an exit message or a navigation message carrying the chosen
 * NavigationMenu value.
 */
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Cirrious.CrossCore.UI;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels
{
    public class NavigationMenuViewModel : MainMenuView
    {
        private readonly NavigationMenu initialSelection;

        /// <summary>
        /// Relies on the base parameterless constructor, which resolves system services, the
        /// messenger and dialogs from the container. The passed services go only to the
        /// SystemServices field that OnMenuItemSelected publishes through.
        /// </summary>
        public NavigationMenuViewModel(ISystemServices systemServices, NavigationMenu initialSelection)
        {
            SystemServices = systemServices;
            this.initialSelection = initialSelection;
            LoadMenuList();
            MenuItemSelected = new MvxCommand<MenuItem>(OnMenuItemSelected);
        }

        /// <summary>
        /// IDs do not follow display order: 8 sits before 6 and 7 when present. SetSelection gets
        /// the enum cast to int, so a row is selected only when that numeric value equals one of
        /// these IDs.
        /// </summary>
        protected override void LoadMenuList()
        {
            MenuItems = new System.Collections.ObjectModel.ObservableCollection<MenuItem>();
            MenuItems.Add(CreateMenuItem(1, this["Home"], "home_icon", "goHome"));
            MenuItems.Add(CreateMenuItem(2, this["Overview"], "overview_icon", "overview"));
            MenuItems.Add(CreateMenuItem(3, this["My_Work"], "my_work_icon", "my_work"));
            MenuItems.Add(CreateMenuItem(4, this["Create"], "create_icon", "create"));
            MenuItems.Add(CreateMenuItem(5, this["Search"], "search_icon", "search"));
            // The scan row is added only when VisibilityExtension reports asset tags as visible;
            // otherwise ID 8 is absent and selecting it matches nothing.
            if (VisibilityExtension.IsAssetTagVisible()) { 
                MenuItems.Add(CreateMenuItem(8, this["Scan_code"], "scan_sbu_menu_icon", "Scan_code")); 
            }
            MenuItems.Add(CreateMenuItem(6, this["customerSupportText"], "info_icon", "info"));            
            MenuItems.Add(CreateMenuItem(7, this["Log_Out"], "logout_icon", "log_out"));
            SetSelection((int)initialSelection);
        }

        /// <summary>
        /// Runs the base defaults and then replaces only the selection color with the theme's
        /// "app.menu-selection" entry.
        /// </summary>
        protected override MenuItem CreateMenuItem(int selection, string description, string icon, string action, bool isSelected = false)
        {
            var newMenuItem = base.CreateMenuItem(selection, description, icon, action, isSelected);
            newMenuItem.SelectionColor = ColorTheme["app.menu-selection"];
            return newMenuItem;
        }

        /// <summary>
        /// Action strings must match those in LoadMenuList exactly, including the case of
        /// "Scan_code"; an unknown action does nothing. Home publishes ExitMessage instead of a
        /// navigation message. Selection is not changed here.
        /// </summary>
        protected override void OnMenuItemSelected(MenuItem menuItem)
        {
            switch (menuItem.Action)
            {
                case "goHome":
                    SystemServices.Messenger.Publish<ExitMessage>(new ExitMessage(this));
                    break;
                case "overview":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.Overview});
                    break;
                case "create":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.Create});
                    break;
                case "search":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.Search});
                    break;
                case "my_work":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.MyWork});
                    break;
                case "info":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.Info});
                    break;
                case "log_out":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this){SelectedMenu = NavigationMenu.LogOut});
                    break;
                case "Scan_code":
                    SystemServices.Messenger.Publish<NavigationMenuMessage>(new NavigationMenuMessage(this) { SelectedMenu = NavigationMenu.AssetScan});
                    break;
            }
        }
    }
}
