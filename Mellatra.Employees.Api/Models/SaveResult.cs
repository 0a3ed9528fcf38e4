/*
 * Outcome of a save: a success flag, an ID and errors by key. Errors starts as an empty
 * dictionary.
 */
using System.Collections.Generic;

namespace Mellatra.Employees.Api.Models
{
    public class SaveResult
    {
        public bool Success { get; set; }
        public int ID { get; set; }
        public IDictionary<string, string> Errors { get; set; } = new Dictionary<string, string>();
    }
}
