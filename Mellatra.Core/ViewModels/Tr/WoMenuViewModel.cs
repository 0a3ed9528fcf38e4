/*
 * Builds a fixed side menu of work-order items and separators, binds one work order to it, and
 * turns taps into messenger messages. The constructor stores the initial selection and builds the
 * full list, then selects that entry. BindWorkOrder must run before taps do anything, because
 * until then the tap handler logs a warning and returns. Binding hides or shows Services, removes
 * action items the work order does not allow, shows counts on four items, and then raises a change
 * for MenuItems. The initial selection is saved to and restored from the state bundle as the enum
 * member's name.
 */
namespace Mellatra.Core.ViewModels.Tr
{
    using System;
    using System.Collections.ObjectModel;
    using Mellatra.Core.Message;
    using Mellatra.Core.Models;
    using Mellatra.Employees.Api.Models;
    using Cirrious.CrossCore.UI;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;

    public class WoMenuViewModel : MainMenuView
    {
        #region Fields

            /// <summary>
            /// Enum value whose integer form is passed to SetSelection once the list is built, and
            /// which is persisted across bundle save and reload.
            /// </summary>
            private WoMenuSelection initialSelection;

            private readonly IMvxMessenger messenger;

            /// <summary>
            /// Stays null until BindWorkOrder runs, and OnMenuItemSelected ignores every tap while
            /// it is null.
            /// </summary>
            private WorkOrderTr workOrder;

        #endregion Fields

        #region Constructors

            /// <summary>
            /// The selection is stored before LoadMenuList runs because LoadMenuList reads it to
            /// choose the selected entry, and the command is created before the list exists.
            /// </summary>
            public WoMenuViewModel(WoMenuSelection selected, IMvxMessenger messenger)
            {
                this.messenger = messenger;
                this.initialSelection = selected;

                MenuItemSelected = new MvxCommand<MenuItem>(OnMenuItemSelected);

                this.LoadMenuList();
            }

        #endregion Constructors

        #region Methods

            #region Private Helpers

                protected override void ReloadFromBundle(IMvxBundle state)
                {
                    base.ReloadFromBundle(state);
                    // Parses the name written by SaveStateToBundle back into the enum, and
                    // Enum.Parse throws if the stored text is not a member name. The menu built in
                    // the constructor is not reselected here.
                    this.initialSelection = (WoMenuSelection)Enum.Parse(typeof(WoMenuSelection), state.Data["initialselection"]);
                }

                protected override void SaveStateToBundle(IMvxBundle bundle)
                {
                    base.SaveStateToBundle(bundle);
                    // Stored as the member name, such as "Details", so that ReloadFromBundle can
                    // parse it back.
                    bundle.Data["initialselection"] = initialSelection.ToString();
                }
                /// <summary>
                /// Replaces MenuItems with a new collection each call, and the add order is the
                /// display order. Items use the enum value as their ID and separators use -1, so
                /// the ID-based helpers below find items by selection.
                /// </summary>
                protected override void LoadMenuList()
                {
                    MenuItems = new ObservableCollection<MenuItem>();

                    // Text for each entry comes from the base class indexer keyed by a fixed
                    // string.
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Home, this["Home"], "home_icon", "goHome"));

                    // Only this header text is upper-cased, and the Actions header below is used
                    // as returned.
                    MenuItems.Add(CreateSeperator(this["INFORMATION"].ToUpper()));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Details, this["Detail"], "details_icon", "goDetail"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.History, this["History"], "history_icon", "goHistory"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Messages, this["Messages"], "message_icon", "goMessages"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Attachments, this["Attachments"], "attachment_icon", "goAttachments"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Services, this["Services"], "services", "goServices"));

                    MenuItems.Add(CreateSeperator(this["Actions"]));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Accept, this["Accept"], "accept_icon", "goAccept"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Reject, this["Reject"], "reject_icon", "goReject"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Travel, this["Travel"], "travel_icon", "goTravel"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Start, this["Start"], "start_icon", "goStart"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Delay, this["Delay"], "delay_icon", "goDelay"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.AssignDispatch, this["AssignDispatch"], "assign_icon", "goAssign"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.TimeTaken, this["TimeTaken"], "time_taken_icon", "goTimeTaken"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Complete, this["Complete"], "complete_icon", "goComplete"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.Close, this["Close"], "close_wo", "goClose"));
                    MenuItems.Add(CreateMenuItem(WoMenuSelection.AttachFiles, this["AttachFiles"], "new_attachment_icon", "goAttach"));

                    // Passes the enum's integer value, the same value used as the matching item's
                    // ID.
                    this.SetSelection((int)this.initialSelection);

                }

                /// <summary>
                /// Maps the tapped item's Action string to a message. Home publishes ExitMessage,
                /// and the other entries publish WoActionMessage carrying the selection and the
                /// bound work order. Separators have no Action and any unmatched string hits no
                /// case, so nothing is published for them.
                /// </summary>
                protected override void OnMenuItemSelected(MenuItem menuItem)
                {
                    // Without a bound work order no message could carry one, so the tap is traced
                    // at warning level and dropped.
                    if (workOrder == null)
                    {
                        Cirrious.CrossCore.Mvx.Trace(Cirrious.CrossCore.Platform.MvxTraceLevel.Warning, "WoMenuViewModel:OnMenuItemSelected - Attempted to select menu item before work order has been fetched - ignoring.");
                        return;
                    }

                    switch (menuItem.Action)
                    {
                        case "goHome":
                            messenger.Publish(new ExitMessage(this));
                            break;
                        case "goDetail":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Details, WorkOrder = workOrder });
                            break;
                        case "goHistory":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.History, WorkOrder = workOrder});
                            break;
                        case "goMessages":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Messages, WorkOrder = workOrder });
                            break;
                        case "goAttachments":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Attachments, WorkOrder = workOrder });
                            break;
                        case "goServices": 
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Services, WorkOrder = workOrder });
                            break;
                        // From here on each entry also sets Event to the history event for that
                        // action, for example goStart sends Start with WorkCommence.
                        case "goAccept":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Accept, Event = WoHistoryEvent.Acceptance, WorkOrder = workOrder });
                            break;
                        case "goReject":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Reject, Event = WoHistoryEvent.Reject, WorkOrder = workOrder });
                            break;
                        case "goTravel":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Travel, Event = WoHistoryEvent.Travel, WorkOrder = workOrder });
                            break;
                        case "goStart":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Start, Event = WoHistoryEvent.WorkCommence, WorkOrder = workOrder });
                            break;
                        case "goDelay":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Delay, Event = WoHistoryEvent.Delay, WorkOrder = workOrder });
                            break;
                        case "goAssign":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.AssignDispatch, Event = WoHistoryEvent.Assignment, WorkOrder = workOrder });
                            break;
                        case "goTimeTaken":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.TimeTaken, Event = WoHistoryEvent.TimeTaken, WorkOrder = workOrder });
                            break;
                        case "goComplete":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Complete, Event = WoHistoryEvent.Completion, WorkOrder = workOrder });
                            break;
                        case "goClose":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.Close, Event = WoHistoryEvent.Close, WorkOrder = workOrder });
                            break;
                        // Like the information entries, attaching files sends no history Event.
                        case "goAttach":
                            messenger.Publish(new WoActionMessage(this) { Selection = WoMenuSelection.AttachFiles, WorkOrder = workOrder });
                            break;
                    }
                }

                /// <summary>
                /// Binding only trims the list. RemoveItem never re-adds items, so an action
                /// removed for one work order stays gone on a later bind until LoadMenuList
                /// rebuilds the list. Services is hidden through IsVisible instead, so a later bind
                /// can show it again.
                /// </summary>
                public void BindWorkOrder(WorkOrderTr wo)
                {
                    this.workOrder = wo;

                    // Both conditions must hold. For example, if the property allows services but
                    // the user's ShowServices is 0, the Services item is hidden.
                    var showServices = wo.PropertyShowServicesOnMobile && // show services on mobile for the property
                                       AppGlobal.User.ShowServices > 0; // show services on mobile for the user

                    this.SetMenuItemVisibility(WoMenuSelection.Services, showServices);

                    // The allowed actions are read once here, and each flag below decides whether
                    // its item stays.
                    var actions = wo.GetWoActions();

                    // Removes Accept only when CanAccept is false, and the same rule applies to
                    // each action below.
                    RemoveItem(WoMenuSelection.Accept, actions.CanAccept);

                    RemoveItem(WoMenuSelection.Reject, actions.CanReject);

                    RemoveItem(WoMenuSelection.Travel, actions.CanTravel);

                    RemoveItem(WoMenuSelection.Start, actions.CanStartWork);

                    RemoveItem(WoMenuSelection.Delay, actions.CanDelay);

                    RemoveItem(WoMenuSelection.AssignDispatch, actions.CanAssign);

                    RemoveItem(WoMenuSelection.TimeTaken, actions.CanAddTimeTaken);

                    RemoveItem(WoMenuSelection.Complete, actions.CanComplete);

                    RemoveItem(WoMenuSelection.Close, actions.CanClose);

                    // Counts are set only on items still in the list, and Services gets its count
                    // even when hidden because hiding leaves it in place.
                    UpdateCount(WoMenuSelection.History, wo.HistoryCount);
                    UpdateCount(WoMenuSelection.Messages, wo.MessageCount);
                    UpdateCount(WoMenuSelection.Attachments, wo.AttachmentCount);
                    UpdateCount(WoMenuSelection.Services, wo.ServiceCount);

                    // Notifies bindings that MenuItems changed after the removals, visibility and
                    // count edits above.
                    this.RaisePropertyChanged(() => MenuItems);
                }

                /// <summary>
                /// Header row with ID -1 instead of an enum value, a gray background, white text
                /// and no icon. It has no Action, so selecting it publishes nothing.
                /// </summary>
                private MenuItem CreateSeperator(string description)
                {
                    var selection = new MenuItem
                    {
                        DisplayText = description,
                        BackgroundColor = new MvxColor(146, 148, 151),
                        TextColor = MvxColors.White,
                        IconVisible = false,
                        IsVisible = true,
                        ID = -1

                    };

                    return selection;
                }

                /// <summary>
                /// The ID is the selection's integer value, which is what UpdateCount,
                /// SetMenuItemVisibility, RemoveItem and SetSelection compare against.
                /// </summary>
                private MenuItem CreateMenuItem(WoMenuSelection selection, string description, string icon, string action)
                {
                    var menuItem = new MenuItem
                    {
                        ID = (int)selection,
                        DisplayText = description,
                        Action = action, //selections are handled on the view model
                        IconName = icon,
                        BackgroundColor = MvxColors.White,
                        TextColor = new MvxColor(89, 89, 89), //dark grey
                        SelectionColor = new MvxColor(94, 186, 226), //light blue
                        IconVisible = true,
                        IsVisible = true
                    };

                    return menuItem;
                }

                /// <summary>
                /// Linear search that updates the first item with a matching ID. If the item was
                /// removed earlier, nothing happens.
                /// </summary>
                private void UpdateCount(WoMenuSelection menuItem, int count)
                {
                    for (var idx = 0; idx < MenuItems.Count; idx++)
                    {
                        if (MenuItems[idx].ID == (int)menuItem)
                        {
                            MenuItems[idx].CountVisible = true;
                            MenuItems[idx].Count = count;
                            break;
                        }
                    }
                }

                /// <summary>
                /// Changes IsVisible on the first matching item and leaves it in the list, unlike
                /// RemoveItem.
                /// </summary>
                private void SetMenuItemVisibility(WoMenuSelection selection, bool show)
                {
                    for (int idx = 0; idx < MenuItems.Count; idx++)
                    {
                        if (MenuItems[idx].ID == (int)selection)
                        {
                            MenuItems[idx].IsVisible = show;
                            break;
                        }
                    }
                }

                /// <summary>
                /// Despite the name, the flag says whether to keep the item. The first item with a
                /// matching ID is removed only when the flag is false, and nothing happens if no
                /// item matches.
                /// </summary>
                private void RemoveItem(WoMenuSelection selection, bool show)
                {
                    if (!show)
                    {
                        for (int idx = 0; idx < MenuItems.Count; idx++)
                        {
                            if (MenuItems[idx].ID == (int)selection)
                            {
                                MenuItems.RemoveAt(idx);
                                break;
                            }
                        }
                    }
                }

            #endregion Private Helpers

        #endregion Methods
    }
}
