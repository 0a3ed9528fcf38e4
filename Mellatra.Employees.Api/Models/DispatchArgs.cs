/*
 * Names an employee, a work order and instructions; ToString shows only the two ids, for example
 * "EmpId=5 WoID=12".
 */
namespace Mellatra.Employees.Api.Models
{
    public class DispatchArgs
    {
        public int EmployeeID { get; set; }
        public int WorkOrderID { get; set; }
        public string Instructions { get; set; }

        public override string ToString()
        {
            return string.Format("EmpId={0} WoID={1}", EmployeeID, WorkOrderID);
        }
    }
}
