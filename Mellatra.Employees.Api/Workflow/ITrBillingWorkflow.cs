namespace Mellatra.Workflow
{
  /// <summary>
  /// TR臨時工臨時工票ビルディングワークフロー
  /// </summary>
  public interface ITrBillingWorkflow
  {
    /// <summary>
    /// 会社コード
    /// </summary>
    string Company
    {
      // Implementations may return null, so callers must not assume a code.
      get;
    }

    /// <summary>
    /// 外注人工に人別税額計算可否判定
    /// </summary>
    bool CanCalculateExternalLabourTax
    {
      get;
    }
  }
}
