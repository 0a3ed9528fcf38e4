/*
 * Pairs an EmployeeRole with a display description and a selected flag.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EmployeeRoleSelection
    {
        public EmployeeRole Role { get; set; }
        public string Description { get; set; }
        public bool Selected { get; set; }
    }
}
