/*
 * Builds and handles the side menu shown while viewing one communication: Home, Details,
 * Statistics, a Recipients header, and Contacts and Employees entries that display recipient
 * counts. The constructor stores the communication ID, the view model hosting the menu and the
 * item to highlight, then starts an asynchronous load. When the counts arrive, the whole item list
 * is replaced and the highlight is applied through SetSelection. Choosing an item publishes an
 * ExitMessage for Home, or navigates to the matching screen for this communication, skipping
 * navigation when that screen is already the current one.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Mellatra.Core.Message;
using Mellatra.Core.Repositories;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;

namespace Mellatra.Core.ViewModels.Communication
{
    public class DetailMenuView : MainMenuView
    {
        private readonly IMvxMessenger messenger;
        /// <summary>
        /// Highlight applied after each menu load, since the items are built only when the counts
        /// arrive.
        /// </summary>
        MenuSelected initialSelection;
        /// <summary>
        /// Only its type name is used, to avoid reopening the screen that is already showing.
        /// </summary>
        MvxViewModel currentViewModel;
        private ICommunicationRepository communicationRepository;
        private int communicationId;

        public DetailMenuView(ICommunicationRepository repo, IMvxMessenger messenger, MenuSelected selected, MvxViewModel viewModel, int commId)
        {
            this.messenger = messenger;
            initialSelection = selected;
            currentViewModel = viewModel;
            communicationRepository = repo;
            communicationId = commId;
            // LoadMenuList returns before the counts arrive, so the menu items appear later, from
            // the query continuation.
            MenuItemSelected = new MvxCommand<MenuItem>(OnMenuItemSelected);
            LoadMenuList();
        }

        public void SetSelection(MenuSelected selection)
        {
            // An item is selected when its text equals the resource text for the enum name, so the
            // MenuSelected value's name has to be the resource key that item displays; with no
            // match every item ends up unselected.
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (MenuItems[i].DisplayText == AppGlobal.Resources.GetString(selection.ToString()))
                    this.MenuItems[i].IsSelected = true;
                else
                    this.MenuItems[i].IsSelected = false;
            }
        }

        protected override void LoadMenuList()
        {
            communicationRepository.GetRecipientCounts(communicationId)
                .ContinueWith(x =>
                    {
                        ObservableCollection<MenuItem> temp = new ObservableCollection<MenuItem>();
                        // The menu is still built when the count query fails: the failure is
                        // logged, and the Contacts and Employees counts become 0 and are hidden.
                        if (x.IsFaulted)
                            Cirrious.CrossCore.Mvx.Error("Failed to load recipient counts: {0}", x.Exception.GetBaseException().Message);

                        temp.Add(new MenuItem
                        {
                            DisplayText = this["Home"],
                            Action = "goHome",
                            IconName = "home_icon",
                            BackgroundColor = Cirrious.CrossCore.UI.MvxColors.White,
                            TextColor = new Cirrious.CrossCore.UI.MvxColor(89, 89, 89),
                            SelectionColor = new Cirrious.CrossCore.UI.MvxColor(56, 111, 169),
                            IconVisible = true,
                            IsVisible = true
                        });
                        // This IsSelected is overwritten by SetSelection once the list is
                        // assigned.
                        temp.Add(new MenuItem
                        {
                            DisplayText = this["Details"],
                            Action = "details",
                            IconName = "details_icon",
                            IsSelected = true,
                            BackgroundColor = Cirrious.CrossCore.UI.MvxColors.White,
                            TextColor = new Cirrious.CrossCore.UI.MvxColor(89, 89, 89),
                            SelectionColor = new Cirrious.CrossCore.UI.MvxColor(56, 111, 169),
                            IconVisible = true,
                            IsVisible = true
                        });
                        temp.Add(new MenuItem
                        {
                            DisplayText = this["Statistics_MenuItem"],
                            Action = "stats",
                            BackgroundColor = Cirrious.CrossCore.UI.MvxColors.White,
                            TextColor = new Cirrious.CrossCore.UI.MvxColor(89, 89, 89),
                            SelectionColor = new Cirrious.CrossCore.UI.MvxColor(56, 111, 169),
                            IconVisible = true,
                            IconName = "my_work_icon",
                            IsVisible = true
                        });

                        // Header row for the recipient entries, marked with ID -1; it has no
                        // Action, so selecting it matches no case in OnMenuItemSelected.
                        temp.Add(new MenuItem
                        {
                            DisplayText = this["RECIPIENTS_MenuItem"],
                            BackgroundColor = new Cirrious.CrossCore.UI.MvxColor(146, 148, 151),
                            TextColor = Cirrious.CrossCore.UI.MvxColors.White,
                            IconVisible = false,
                            IsVisible = true,
                            ID = -1
                        });
                        temp.Add(new MenuItem
                        {
                            DisplayText = this["Contacts"],
                            Action = "contacts",
                            BackgroundColor = Cirrious.CrossCore.UI.MvxColors.White,
                            TextColor = new Cirrious.CrossCore.UI.MvxColor(89, 89, 89),
                            SelectionColor = new Cirrious.CrossCore.UI.MvxColor(56, 111, 169),
                            IconVisible = true,
                            Count = x.IsFaulted ? 0 : x.Result.ContactCount,
                            CountVisible = !x.IsFaulted,
                            IconName = "assign_icon",
                            IsVisible = true
                        });
                        temp.Add(new MenuItem
                        {
                            DisplayText = this["Employees_MenuItem"],
                            Action = "employees",
                            BackgroundColor = Cirrious.CrossCore.UI.MvxColors.White,
                            TextColor = new Cirrious.CrossCore.UI.MvxColor(89, 89, 89),
                            SelectionColor = new Cirrious.CrossCore.UI.MvxColor(56, 111, 169),
                            IconVisible = true,
                            Count = x.IsFaulted ? 0 : x.Result.EmployeeCount,
                            CountVisible = !x.IsFaulted,
                            IconName = "assign_icon",
                            IsVisible = true
                        });

                        // Replaced as a whole collection rather than filled in place; the
                        // selection is applied afterwards because the new items carry their own
                        // flags.
                        this.MenuItems = temp;
                        SetSelection(this.initialSelection);
                    }
                    );

        }

        protected override void OnMenuItemSelected(MenuItem menuItem)
        {
            // Navigation needs a positive communication ID and is skipped when the hosting view
            // model's type name already equals the target; for example, choosing Statistics from
            // StatisticsView does nothing.
            switch (menuItem.Action)
            {
                case "goHome":
                    // Home does not navigate; it publishes an ExitMessage with this menu as
                    // sender, for subscribers to act on.
                    messenger.Publish<ExitMessage>(new ExitMessage(this));
                    break;
                case "details":
                    if (communicationId > 0 && ((currentViewModel).GetType()).Name != "CommunicationView")
                    {
                        // Details passes the ID as a string under id, while the other screens
                        // receive a BaseViewModel.Navigation.
                        this.ShowViewModel<CommunicationView>(new { id = communicationId.ToString() });
                    }
                    break;
                case "stats":
                    if (communicationId > 0 && ((currentViewModel).GetType()).Name != "StatisticsView")
                    {
                        this.ShowViewModel<StatisticsView>(new BaseViewModel.Navigation { Id = communicationId });
                    }
                    break;
                case "contacts":
                    if (communicationId > 0 && ((currentViewModel).GetType()).Name != "ContactRecipientListView")
                    {
                        this.ShowViewModel<ContactRecipientListView>(new BaseViewModel.Navigation { Id = communicationId });
                    }
                    break;
                case "employees":
                    if (communicationId > 0 && ((currentViewModel).GetType()).Name != "EmployeeRecipientListView")
                    {
                        this.ShowViewModel<EmployeeRecipientListView>(new BaseViewModel.Navigation { Id = communicationId });
                    }
                    break;
            }
        }
    }
}
