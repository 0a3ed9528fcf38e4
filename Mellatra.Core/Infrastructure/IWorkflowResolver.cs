/*
 * Declares access to the TR billing workflow chosen for the current user.
 */
using Mellatra.Workflow;

namespace Mellatra.Core.Infrastructure
{
    public interface IWorkflowResolver
    {
        ITrBillingWorkflow TrBilling { get; }
    }
}
