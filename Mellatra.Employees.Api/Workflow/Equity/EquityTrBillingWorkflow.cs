/*
 * Gives fixed billing workflow settings for the "equity" company, which never calculates external
 * labour tax.
 */
namespace Mellatra.Workflow.Equity
{
    public class EquityTrBillingWorkflow : ITrBillingWorkflow
    {
        public string Company
        {
            get { return "equity";}
        }

        public bool CanCalculateExternalLabourTax
        {
            get { return false; }
        }
    }
}
