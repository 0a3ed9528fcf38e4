using Cirrious.MvvmCross.ViewModels;

namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// Interface for the IMenuViewModel that requires its child ViewModels to implement for base use for ViewModel that also controlls a Menu.
	/// </summary>
	public interface IMenuViewModel
	{
		/// <summary>
		/// Property to retrieve access to the Menu ViewModel being controlled.
		/// </summary>
		IMvxViewModel MenuView { get; }

		/// <summary>
		/// Method to signal callback to update selection based on the users current selection state.
		/// </summary>
		void SetMenuSelection();
	}

	/// <summary>
	/// Enumeration for NavigationMenu defintions
	/// </summary>
	public enum NavigationMenu
	{
		/// <summary>
		/// Home Menu Item
		/// </summary>
		Home = 1,

		/// <summary>
		/// Overview Menu Item
		/// </summary>
		Overview,

		/// <summary>
		/// My Work Menu Item
		/// </summary>
		MyWork,

		/// <summary>
		/// Create Menu Item
		/// </summary>
		Create,

		/// <summary>
		/// Search Menu Item
		/// </summary>
		Search,

		/// <summary>
		/// Information Item
		/// </summary>
		Info,

		/// <summary>
		/// Logout Menu Item
		/// </summary>
		LogOut,

		/// <summary>
		/// Asset Scan captures the Identifiers scanned and the option to continue
		/// </summary>
		AssetScan,

		// Other names the screens use for the same items
		AppInfo = Info,
		/// <summary>
		/// Each alias has the same value as the item it names, so a switch cannot have both as
		/// cases. ToString on such a value may return either name.
		/// </summary>
		Logout = LogOut,
		Tag = AssetScan,
		MyWorldInspectionView = Overview
	}
}
