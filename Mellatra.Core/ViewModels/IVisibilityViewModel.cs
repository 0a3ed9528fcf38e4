namespace Mellatra.Core.ViewModels
{
	/// <summary>
	/// Interface for the IVisibilityViewModel to be required for user interface tracking.
	/// </summary>
	public interface IVisibilityViewModel
	{
		/// <summary>
		/// Method for callback on resuming a suppliable activity. Should set status flag
		/// so that controller will execute callback on activity resume, thus releasing half state.
		/// </summary>
		void IsResumed();

		/// <summary>
		/// Method for callback for activity to be paused.
		/// </summary>
		void IsPaused();

		/// <summary>
		/// Method for callback for when activity is destroyed.
		/// </summary>
		void IsDestroyed();

		/// <summary>
		/// The ViewModel Title used for Activity Menu Title.
		/// </summary>
		string Title { get; set; }

	}
}
