/*
 * Chooses the TR billing workflow by company. The constructor scans every loaded assembly for
 * ITrBillingWorkflow types that have a public parameterless constructor and creates them.
 * TrBilling looks up the user's lowercased company short name and falls back to "DEFAULT".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mellatra.Workflow;
using Mellatra.Workflow.Equity;

namespace Mellatra.Core.Infrastructure.Impl
{
    public class WorkflowResolverImpl : IWorkflowResolver
    {
        private readonly Dictionary<string, ITrBillingWorkflow> billing;

        public WorkflowResolverImpl()
        {
            var defaultBilling = new EquityTrBillingWorkflow(); // default billing
            billing = new Dictionary<string, ITrBillingWorkflow>();

            var values = from a in AppDomain.CurrentDomain.GetAssemblies()
                         from t in a.GetTypes()
                         let contains = t.GetInterfaces().Contains(typeof(ITrBillingWorkflow))
                                        && t.GetConstructor(System.Type.EmptyTypes) != null
                         where contains
                         select Activator.CreateInstance(t) as ITrBillingWorkflow;


            values.Each(AddBillingWorkflow);
        }

        private void AddBillingWorkflow(ITrBillingWorkflow x)
        {
            // A null Company is stored under "DEFAULT". Two workflows with the same Company, or
            // two with none, make Add throw ArgumentException.
            billing.Add(x.Company ?? "DEFAULT", x);
        }

        public ITrBillingWorkflow TrBilling
        {
            get
            {
                string company = AppGlobal.User.CompanyShortName.ToLower();
                // The lookup key is lowercased but stored keys are not, so only a lowercase
                // Company can match.
                if (billing.ContainsKey(company))
                {
                    return billing[company];
                }

                return billing["DEFAULT"];
            }
        }
    }
}
