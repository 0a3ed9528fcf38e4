namespace Mellatra.Core.ViewModels.Communication
{
	/// <summary>
	/// Enum used to track the active sub view when pager is changed to keep
	/// the menu title and options synchronized.
	/// </summary>
	public enum MenuSelected
	{
		/// <summary>
		/// Home is the default with new search,
		/// no result, edit notification, complete notification
		/// and recipient's list all fall under this category
		/// </summary>
		Home = 0,

		/// <summary>
		/// When user is viewing the details of a notificaiton/communication log,
		/// this indicates the active subview is Notification Details
		/// </summary>
		Details = 1,

		/// <summary>
		/// When user is viewing the statistics of a notificaiton/communication log,
		/// this indicates the active subview is Statistics
		/// </summary>
		Statistics = 2,

		/// <summary>
		/// When user is viewing contact recipients event log, this indicates the active subview is contact detail
		/// </summary>
		Contacts = 3,

		/// <summary>
		/// When user is viewing employee recipients event log, this indicates the active subview is employee detail
		/// </summary>
		Employees = 4
	}
}
