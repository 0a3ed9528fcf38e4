/*
 * Outcome of a save: a success flag, the saved entity's id and per-property error messages.
 */
namespace Mellatra.Employees.Api.Client.v2Models
{
    public class SaveResult
    {
        public bool Success { get; set; }

        public int EntityID { get; set; }

        public SaveResultError[] Errors { get; set; }
    }

    public class SaveResultError
    {
        public string Property { get; set; }

        public string ErrorMessage { get; set; }
    }
}
