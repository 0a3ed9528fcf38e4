/*
 * Links a lease to a work order; ToString gives text such as "LeaseID=3 WoID=9".
 */
namespace Mellatra.Employees.Api.Models
{
    public class LeaseArgs
    {
        public int LeaseID { get; set; }
        public int WorkOrderID { get; set; }

        public override string ToString()
        {
            return string.Format("LeaseID={0} WoID={1}", LeaseID, WorkOrderID);
        }
    }
}
