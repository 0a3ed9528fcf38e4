/*
 * Default workflow settings that report no company code and always allow per-person tax
 * calculation for external labour.
 */
namespace Mellatra.Workflow
{
  /// <summary>
  /// TR臨時工票ビルディングワークフロー規定値
  /// </summary>
  public class StandardTrBillingWorkflow : ITrBillingWorkflow
  {
    public string Company
    {
      get
      {
        return null;
      }
    }

    public bool CanCalculateExternalLabourTax
    {
      get
      {
        return true;
      }
    }
  }
}
