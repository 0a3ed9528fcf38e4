/*
 * Recipient for one employee, with name parts and role.
 */
namespace Mellatra.Employees.Api.Models
{
    public class EmployeeRecipient : CommunicationRecipient
    {
        public int EmployeeID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// The getter joins FirstName and LastName with a space, treating null parts as empty. A
        /// value assigned to Name goes to the base setter but is never read back.
        /// </summary>
        public override string Name => FirstName + " " + LastName;
        public EmployeeRole Role { get; set; }
    }
}
