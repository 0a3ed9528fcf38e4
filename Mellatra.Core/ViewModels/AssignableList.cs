/*
 * Groups three separate sequences of GenericListView items, for employees, vendors and pools, into
 * one object with no logic of its own.
 */
using System.Collections.Generic;

namespace Mellatra.Core.ViewModels
{
    public class AssignableList
    {
        public IEnumerable<GenericListView> Employees { get; set; }

        public IEnumerable<GenericListView> Vendors { get; set; }

        public IEnumerable<GenericListView> Pools { get; set; }
    }
}
