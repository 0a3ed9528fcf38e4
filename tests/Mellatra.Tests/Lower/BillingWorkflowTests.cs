using Mellatra.Workflow;
using Mellatra.Workflow.Equity;
using Xunit;

namespace Mellatra.Tests.Lower
{
	public class BillingWorkflowTests
	{
		[Fact]
		public void StandardWorkflowTaxesExternalLabourAndEquityDoesNot()
		{
			ITrBillingWorkflow standard = new StandardTrBillingWorkflow();
			ITrBillingWorkflow equity = new EquityTrBillingWorkflow();

			Assert.Null(standard.Company);
			Assert.True(standard.CanCalculateExternalLabourTax);
			Assert.Equal("equity", equity.Company);
			Assert.False(equity.CanCalculateExternalLabourTax);
		}
	}
}
