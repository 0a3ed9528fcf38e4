/*
 * A trade: an ID and a description.
 */
namespace Mellatra.Employees.Api.Models
{
    public class Trade
    {
        public int ID { get; set; }
        public string Description { get; set; }
    }
}
