/*
 * A WoPmUpdate that adds notes, a supervisor notification flag and a completion date.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class WoPmComplete : WoPmUpdate
    {
        public string Notes { get; set; }
        public bool NotifySupervisor { get; set; }
        public DateTime DateCompleted { get; set; }
    }
}
