/*
 * Bindable menu row. Every setter stores the value and raises PropertyChanged, even when the value
 * is unchanged. The property names are passed as string literals, so renaming a property also
 * means updating its string, or bindings stop refreshing.
 */
using Cirrious.CrossCore.UI;
using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels
{
    public class MenuItem : MvxViewModel
    {
        private int id;
        /// <summary>
        /// MainMenuView gives separators -1 and real items their menu number; its lookup helpers
        /// match on this value.
        /// </summary>
        public int ID
        {
            get { return id; }
            set { id = value; RaisePropertyChanged("ID"); }
        }

        private string iconName;
        public string IconName
        {
            get { return iconName; }
            set { iconName = value; RaisePropertyChanged("IconName"); }
        }

        private string displayText;
        public string DisplayText
        {
            get { return displayText; }
            set { displayText = value; RaisePropertyChanged("DisplayText"); }
        }

        private string action;
        public string Action
        {
            get { return action; }
            set { action = value; RaisePropertyChanged("Action"); }
        }

        /// <summary>
        /// Set and cleared by the selection helpers in MainMenuView rather than by the row itself.
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        private bool iconVisible;
        public bool IconVisible
        {
            get { return iconVisible; }
            set { iconVisible = value; RaisePropertyChanged("IconVisible"); }
        }

        /// <summary>
        /// UpdateCount sets this to true together with Count; nothing in the menu base resets it.
        /// </summary>
        private bool countVisible;
        public bool CountVisible
        {
            get { return countVisible; }
            set { countVisible = value; RaisePropertyChanged("CountVisible"); }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged("IsVisible"); }
        }

        /// <summary>
        /// MvxColor values are built in MainMenuView and may be replaced by a subclass, as the
        /// theme selection color is.
        /// </summary>
        private MvxColor backgroundColor;
        public MvxColor BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; RaisePropertyChanged("BackgroundColor"); }
        }

        private MvxColor textColor;
        public MvxColor TextColor
        {
            get { return textColor; }
            set { textColor = value; RaisePropertyChanged("TextColor"); }
        }

        private MvxColor selectionColor;
        public MvxColor SelectionColor
        {
            get { return selectionColor; }
            set { selectionColor = value; RaisePropertyChanged("SelectionColor"); }
        }

        private int count;
        public int Count
        {
            get { return count; }
            set { count = value; RaisePropertyChanged("Count"); }
        }
    }
}
