/*
 * Lists work order menu choices with explicit values 0 to 16. The aliases reuse those values, so
 * Attachment and Attachments are equal and cannot be separate switch cases.
 */
using Mellatra.Employees.Api.Client.v2Models.Tr;

namespace Mellatra.Core.Models
{
    public enum WoMenuSelection
    {
        None = 0,
        Home = 1,
        Details = 2,
        History = 3,
        Messages = 4,
        Attachments = 5,
        Services = 6,
        Accept = 7,
        Reject = 8,
        Travel = 9,
        Start = 10,
        Delay = 11,
        AssignDispatch = 12,
        TimeTaken = 13,
        Complete = 14,
        Close = 15,
        AttachFiles = 16,

        // Other names the screens use for the same selections
        Attachment = Attachments,
        Message = Messages,
        WoService = Services,
        CloseAction = Close,
        NewAttachment = AttachFiles
    }
}
