/*
 * Plain holder pairing a decimal TimeTaken with a sequence of WorkOrderServiceView entries.
 */
using System.Collections.Generic;
using Mellatra.Core.Views.Tr.Service;

namespace Mellatra.Core.Views.Tr
{
    public class ActionMessageView
    {
        public decimal TimeTaken { get; set; }
        public IEnumerable<WorkOrderServiceView> Services { get; set; }
    }
}
