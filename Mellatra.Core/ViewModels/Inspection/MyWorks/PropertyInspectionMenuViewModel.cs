/*
 * Builds the side menu shown on property-inspection screens and turns menu selections into
 * navigation. The constructor builds the item list at once and marks the item for the screen that
 * created the menu as selected. BindInspection must run before the Details, History or Tasks items
 * are used, because those read the bound inspection and fill the History and Tasks counts. Home
 * publishes an ExitMessage. Assign, TimeTaken, Complete and Cancel all open
 * InspectionActionViewModel with the menu ID as the action.
 */
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Mellatra.Core.Views.Inspections;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Mellatra.Core.ViewModels.Inspection.MyWorks
{
    public class PropertyInspectionMenuViewModel : MainMenuView
    {
        private readonly IInspectionRepository inspectionRepository;
        private readonly IMvxMessenger messenger;
        private readonly int inspectionId;
        /// <summary>
        /// The screen that hosts this menu; its type decides which item is shown as selected and
        /// whether navigation is skipped.
        /// </summary>
        private readonly MvxViewModel currentViewModel;

        private PropertyInspectionMenu initialSelection;
        private Mellatra.Core.Views.Inspections.Inspection inspection;

        public PropertyInspectionMenuViewModel(IInspectionRepository inspectionRepository, IMvxMessenger messenger, int inspectionId, MvxViewModel currentViewModel)
        {
            this.inspectionRepository = inspectionRepository;
            this.messenger = messenger;
            this.inspectionId = inspectionId;
            this.currentViewModel = currentViewModel;

            MenuItemSelected = new MvxCommand<MenuItem>(OnMenuItemSelected);

            LoadMenuList();
        }

        public void BindInspection(Mellatra.Core.Views.Inspections.Inspection inspection)
        {
            this.inspection = inspection;
            // The History and Tasks items show these counts, so they stay empty until an
            // inspection is bound.
            UpdateCount((int)PropertyInspectionMenu.History, inspection.HistoryCount);
            UpdateCount((int)PropertyInspectionMenu.Tasks, inspection.TotalTasks);
        }

        protected override void LoadMenuList()
        {
            MenuItems = new ObservableCollection<MenuItem>();

            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Home, this["Home"], "home_icon", "goHome"));
            MenuItems.Add(CreateSeperator(this["INFORMATION"]));
            // Only the item whose view model type matches currentViewModel starts out selected.
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Details, this["Details"], "details_icon", "goDetail", currentViewModel is InspectionDetailViewModel));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.History, this["History"], "history_icon", "goHistory", currentViewModel is InspectionHistoryListViewModel));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Tasks, this["Tasks"], "message_icon", "goTasks", currentViewModel is InspectionSectionListViewModel));
            MenuItems.Add(CreateSeperator(this["Actions"]));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Assign, this["Assign"], "assign_icon", "goAssign"));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.TimeTaken, this["TimeTaken"], "time_taken_icon", "goTimeTaken"));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Complete, this["Complete"], "complete_icon", "goComplete"));
            MenuItems.Add(CreateMenuItem((int)PropertyInspectionMenu.Cancel, this["CANCEL"], "home_icon", "goCancel"));
        }

        protected override MenuItem CreateMenuItem(int selection, string description, string icon, string action, bool isSelected = false)
        {
            var menuItem = base.CreateMenuItem(selection, description, icon, action, isSelected);
            // Every item created here takes the selection colour from the "pi.menu-selection"
            // theme key.
            menuItem.SelectionColor = ColorTheme["pi.menu-selection"];
            return menuItem;
        }

        protected override void OnMenuItemSelected(MenuItem menuItem)
        {
            switch (menuItem.Action)
            {
                case "goHome":
                    messenger.Publish(new ExitMessage(this));
                    break;
                case "goDetail":
                    // Navigation needs a positive inspection ID and is skipped when the screen's
                    // type name already matches the target; the whole inspection is passed as
                    // JSON.
                    if (inspectionId > 0 && currentViewModel.GetType().Name != "InspectionDetailViewModel")
                    {
                        ShowViewModel<InspectionDetailViewModel>(new Dictionary<string, string>
                        {
                            { "inspectionId", inspectionId.ToString() },
                            { "inspection", JsonConvert.SerializeObject(inspection) }
                        });
                    }
                    break;
                case "goHistory":
                    if (inspectionId > 0 && currentViewModel.GetType().Name != "InspectionHistoryViewModel")
                    {
                        ShowViewModel<InspectionHistoryListViewModel>(new Dictionary<string, string>
                        {
                            { "inspectionId", inspectionId.ToString() },
                            { "title", inspection.TemplateName }
                        });
                    }
                    break;
                case "goTasks":
                    if (inspectionId > 0 && currentViewModel.GetType().Name != "InspectionSectionListViewModel")
                    {
                        ShowViewModel<InspectionSectionListViewModel>(new Dictionary<string, string>
                        {
                            { "inspectionId", inspectionId.ToString() },
                            { "title", inspection.TemplateName }
                        });
                    }
                    break;
                case "goAssign":
                case "goTimeTaken":
                case "goComplete":
                case "goCancel":
                    // The menu item ID doubles as the action code that is passed to the action
                    // screen.
                    GoToInspectionAction(menuItem.ID);
                    break;
            }
        }

        private void GoToInspectionAction(int action)
        {
            // Choosing the action that is already selected does nothing; this lookup expects an
            // item with that ID in MenuItems.
            if (inspectionId > 0 && !MenuItems.FirstOrDefault(x => x.ID == action).IsSelected)
            {
                // An open action screen is closed before the next one is shown, so action screens
                // do not pile up.
                if (CurrentScreenIsAction()) Close(currentViewModel);
                ShowViewModel<InspectionActionViewModel>(new Dictionary<string, string>
                {
                    { "inspectionId", inspectionId.ToString() },
                    { "action", action.ToString() }
                });
            }
        }

        private bool CurrentScreenIsAction()
        {
            return currentViewModel.GetType() == typeof(InspectionActionViewModel);
        }
    }
}
