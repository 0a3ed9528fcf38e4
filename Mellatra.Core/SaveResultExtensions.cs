using System.Threading.Tasks;
using ApiModels = Mellatra.Employees.Api.Models;

namespace Mellatra.Core
{
    /// <summary>
    /// Converts the server's pending save results to the Core SaveResult.
    /// </summary>
    public static class SaveResultExtensions
    {
        public static async Task<SaveResult> ToCoreResult(this Task<ApiModels.SaveResult> task, object entity = null)
        {
            // Resumes without the caller's context, then converts the awaited server result,
            // passing the same entity through.
            var result = await task.ConfigureAwait(false);
            return result.ToCoreResult(entity);
        }
    }
}
