namespace Mellatra.Core.ViewModels.Contracts
{
	/// <summary>
	/// Common interface b/t inspection correction task and due date task
	/// </summary>
	public interface IInspectionCorrectionInfo
	{
		/// <summary>
		/// Description of the task-display only
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Name of property of the inspection-display only
		/// </summary>
		string PropertyName { get; }

		/// <summary>
		/// Name of building of the inspection-display only
		/// </summary>
		string BuildingName { get; }

		/// <summary>
		/// Name of area of the inspection-display only
		/// </summary>
		string AreaName { get; }

		/// <summary>
		/// Floor of inspection-display only
		/// </summary>
		string Floor { get; }

		/// <summary>
		/// Show the floor or not
		/// </summary>
		bool ShowFloor { get; }

		/// <summary>
		/// Indicates if the the inspection task has attachment
		/// </summary>
		bool HasAttachments { get; }

		/// <summary>
		/// Date completed of the inspection for re-inspection- diplay only
		/// </summary>
		string DateCompleted { get; }

		/// <summary>
		/// Show the date completed 
		/// </summary>
		bool ShowDateCompleted { get; }

	}
}
