/*
 * Pairs a BillingRuleType with a BillingRuleLevel; MobileLoginResult carries an array of these.
 */
namespace Mellatra.Employees.Api.Models
{
    public class BillingRule
    {
        public BillingRuleType Type { get; set; }    
        public BillingRuleLevel Level { get; set; }  
    }
}
