namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// Interface used to route recipient id value
	/// </summary>
	public interface IRecipientDetailViewModel
	{
		/// <summary>
		/// Is the recipient's Id
		/// </summary>
		int RecipientId { get; set; }
	}
}
