namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// Interface for the base for List Items.
	/// Will be used to show all the generic list items
	/// such as employees and properties
	/// </summary>
	public interface IListView
	{
		/// <summary>
		/// Value of the List Item.
		/// ID will always relate to what we are may be storing in requests.
		/// </summary>
		int ID { get; }
		/// <summary>
		/// Name of the List Item to display to the user.
		/// </summary>
		string Name { get; }
	}
}
