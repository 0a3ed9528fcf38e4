/*
 * A SaveResult extended with an ImpairmentStatusArgs payload.
 */
namespace Mellatra.Employees.Api.Models
{
    public class ImpairmentStatusResult : SaveResult
    {
        public ImpairmentStatusArgs Status { get; set; }
    }
}
