/*
 * Abstract base for menu view models. It holds an observable list of MenuItem rows that a subclass
 * fills in LoadMenuList, and the subclass must assign the MenuItemSelected command, typically to
 * its OnMenuItemSelected. The helpers find rows by their integer ID to change selection, badge
 * counts and visibility. Separators carry ID -1 so they stay apart from real items.
 */
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Mellatra.Core.Infrastructure;
using Mellatra.Core.Message;
using Cirrious.CrossCore.UI; 
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;


namespace Mellatra.Core.ViewModels
{
    public abstract class MainMenuView : BaseViewModel
    {
        ObservableCollection<MenuItem> menuItems;

        public MvxCommand<MenuItem> MenuItemSelected { get; set; }

        public ObservableCollection<MenuItem> MenuItems
        {
            get { return menuItems; }
            set
            {
                menuItems = value;
                // Raises change for every property, not just MenuItems, so any binding refreshes
                // when the list is replaced. Adding rows to the existing collection does not pass
                // through here.
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Clears every row, then marks the given item, which need not be in the list; a null item
        /// throws.
        /// </summary>
        protected virtual void SetSelectedMenuItem(MenuItem menuItem)
        {
            for (int i = 0; i < MenuItems.Count; i++)
                MenuItems[i].IsSelected = false;

            menuItem.IsSelected = true;
        }

        protected abstract void LoadMenuList();

        /// <summary>
        /// Grey, iconless row with ID -1; lookups by a positive ID never match it.
        /// </summary>
        protected virtual MenuItem CreateSeperator(string description)
        {
            return new MenuItem() { DisplayText = description, BackgroundColor = new MvxColor(146, 148, 151, 255), TextColor = MvxColors.White, IconVisible = false, IsVisible = true, ID = -1 };
        }

        protected virtual MenuItem CreateMenuItem(int selection, string description, string icon, string action, bool isSelected = false)
        {
            return new MenuItem()
            {
                ID = selection,
                DisplayText = description,
                Action = action,
                IconName = icon,
                BackgroundColor = MvxColors.White,
                TextColor = new MvxColor(89, 89, 89, 255),
                SelectionColor = new MvxColor(94, 186, 226, 255),
                IconVisible = true,
                IsVisible = true,
                IsSelected = isSelected
            };
        }

        /// <summary>
        /// Updates only the first row with a matching ID and makes its count visible; an unknown ID
        /// changes nothing. Nothing here hides a count again.
        /// </summary>
        protected virtual void UpdateCount(int menuItem, int count)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].ID == menuItem)
                {
                    MenuItems[i].CountVisible = true;
                    MenuItems[i].Count = count;
                    break;
                }
            }
        }

        /// <summary>
        /// Like UpdateCount, this stops at the first matching ID and ignores unknown ones.
        /// </summary>
        protected virtual void SetMenuItemVisibility(int selection, bool show)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].ID == selection)
                {
                    MenuItems[i].IsVisible = show;
                    break;
                }
            }
        }

        /// <summary>
        /// Marks every row whose ID matches and deselects all others, so an unknown ID leaves
        /// nothing selected.
        /// </summary>
        public virtual void SetSelection(int selection)
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].ID == selection)                
                    MenuItems[i].IsSelected = true;                
                else
                    MenuItems[i].IsSelected = false;
            }
        }

        protected abstract void OnMenuItemSelected(MenuItem menuItem);

        /// <summary>
        /// This field hides the inherited SystemServices property, so values stored here do not
        /// reach the base systemServices used by the indexer and ColorTheme.
        /// </summary>
        protected ISystemServices SystemServices;
    }
}
