/*
 * Wraps a single hash string as a request argument.
 */
namespace Mellatra.Employees.Api.Models
{
    public sealed class HashArgs
    {
        public string Hash { get; set; }
    }
}
