namespace Mellatra.Android
{
    /// <summary>
    /// Stored as its int value in GlobalHelper.PmDetailType, so member order fixes those numbers.
    /// </summary>
    public enum PMDetailType
    {
        Detail,
        History,
        Attachment,
        Action,
        Complete
    }
}
