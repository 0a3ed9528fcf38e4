/*
 * Extension methods that turn API models into display text and yes/no decisions for the work order
 * screens. Most read a single model. GetWoActions combines an order's status and assignment with
 * the signed-in user's settings in AppGlobal.User to build a WoActions flag set.
 */
using Mellatra.Core.ViewModels.Tr;
using Mellatra.Employees.Api.Models;
using System;
using System.Linq;

namespace Mellatra.Core.ViewModels
{
    public static class ViewExtensions
    {
        public static string GetFromDetails(this Mellatra.Employees.Api.Models.Message message)
        {
            // FromAddress is the fallback. An employee sender takes priority over a contact, and
            // with an empty last name Trim drops the trailing space.
            string from = message.FromAddress;

            if (message.EmployeeFromID > 0)
            {
                from = string.Format("{0} {1}", message.EmployeeFromFirstName, message.EmployeeFromLastName).Trim();
            }
            else if (message.ContactID > 0)
            {
                from = message.ContactName;
            }

            return from;
        }

        public static bool IsCompleted(this PmTask task)
        {
            // Complete means time has been logged and no lines are left incomplete.
            return task.TimeTaken > 0 && task.IncompleteLineCount == 0;
        }

        public static bool IsNotFullyCompleted(this PmTask task)
        {
            // True for work that is partly done: time logged with lines still open, or no time yet
            // but at least one line finished. For example, TimeTaken 0 with 3 of 5 completeable
            // lines incomplete gives true.
            return (task.TimeTaken > 0 && task.IncompleteLineCount > 0) ||
                    (task.TimeTaken == 0 && task.IncompleteLineCount < task.CompleteableLineCount);
        }

        public static string GetEmployeeAssignedName(this WorkOrderTr wo)
        {
            return string.Format("{0} {1}", wo.EmployeeAssignedFirstName, wo.EmployeeAssignedLastName).Trim();
        }

        public static string GetEmployeeAssignedName(this WorkOrderPm wo)
        {
            return string.Format("{0} {1}", wo.EmployeeAssignedFirstName, wo.EmployeeAssignedLastName).Trim();
        }

        public static TimeTaken GetTimeTaken(this WoHistory history)
        {
            // History stores time taken as total minutes.
            return TimeTaken.FromTotalMinutes(history.TimeTaken);
        }

        public static bool IsTimeTakenAvailable(this WoHistoryEvent @event)
        {
            switch(@event)
            {
                case WoHistoryEvent.Rejected:
                case WoHistoryEvent.Completed:
                case WoHistoryEvent.TimeTaken:
                case WoHistoryEvent.StartTravel:    return true;
                default:                            return false;

            }
        }

        public static bool IsAssignmentAvailable(this WoHistoryEvent @event)
        {
            switch (@event)
            {
                case WoHistoryEvent.Rejected:
                case WoHistoryEvent.Assigned:
                case WoHistoryEvent.StartTravel:    return true;
                default:                            return false;
            }
        }

        public static bool IsPoolAssignable(this WoHistoryEvent @event)
        {
            // This is the inverse of the other checks: every event is pool-assignable except these
            // three.
            switch(@event)
            {
                case WoHistoryEvent.Rejected:
                case WoHistoryEvent.Completed:
                case WoHistoryEvent.StartTravel:    return false;
                default:                            return true;
            }
        }

        public static WoActions GetWoActions(this WorkOrderTr wo)
        {
            // Assigned, pool-assigned and completed orders allow the base actions; every other
            // status denies them.
            var baseAllow = wo.Status == WorkOrderStatus.Assigned || wo.Status == WorkOrderStatus.AssignedToPool || wo.Status == WorkOrderStatus.Completed;

            var servicesAllow = wo.PropertyShowServicesOnMobile && (int)AppGlobal.User.ShowServices >= 1;

            // Closing needs all of these: a request type when the user's settings require one, no
            // billing approval, services shown, no pending invoice, and a close permission of at
            // least 1.
            var canClose = ((!AppGlobal.User.IsRequestTypeRequired || (AppGlobal.User.IsRequestTypeRequired && wo.RequestTypeID > 0))
                                && !AppGlobal.User.UsesBillingApproval) 
                                && servicesAllow && !wo.IsPendingInvoice
                                && (int)AppGlobal.User.CanCloseWorkOrder >= 1;

            // CanClose also needs Completed status, while CanCloseOnComplete needs at least one
            // service on the order instead.
            var actions = new WoActions()
            {
                CanAssign = baseAllow,
                CanClose = wo.Status == WorkOrderStatus.Completed && canClose,
                CanCloseOnComplete = wo.ServiceCount > 0 && canClose,
                CanShowServices = servicesAllow,
                CanShowServiceDollarValues = (int)AppGlobal.User.ShowServiceDollarValues >= 1
            };

            // Unassigned orders keep only the flags set above, so accept, reject, travel, start,
            // delay, time taken and complete stay false.
            if(wo.EmployeeAssignedID > 0)
            {
                if (wo.EmployeeAssignedID == AppGlobal.User.EmployeeID)
                {
                    actions.CanAccept = baseAllow;
                    actions.CanReject = baseAllow;
                    actions.CanTravel = baseAllow;
                    actions.CanStartWork = baseAllow;
                    // Delay follows baseAllow but leaves out pool-assigned orders.
                    actions.CanDelay = wo.Status == WorkOrderStatus.Assigned || wo.Status == WorkOrderStatus.Completed;
                    actions.CanAddTimeTaken = baseAllow;
                    actions.CanComplete = baseAllow;
                }
                else if (wo.IsAssignedToPool && (AppGlobal.User.Pools != null && AppGlobal.User.Pools.Any(x => x == wo.EmployeeAssignedID)))
                {
                    actions.CanAssign = false;
                    actions.CanAccept = wo.Status == WorkOrderStatus.Assigned || wo.Status == WorkOrderStatus.AssignedToPool;
                    actions.CanReject = wo.Status == WorkOrderStatus.Assigned || wo.Status == WorkOrderStatus.AssignedToPool;
                }
            }

            return actions;
        }
    }
}
