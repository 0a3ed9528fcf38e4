/*
 * Two counts: contacts and employees.
 */
namespace Mellatra.Employees.Api.Models
{
    public class RecipientCounts
    {
        public int ContactCount { get; set; }
        public int EmployeeCount { get; set; }
    }
}
