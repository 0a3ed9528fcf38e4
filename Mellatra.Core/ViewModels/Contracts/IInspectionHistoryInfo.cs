#region

using System;
using Mellatra.Model.Inspections;

#endregion

namespace Mellatra.Core.ViewModels.Contracts
{
	/// <summary>
	/// interface for the minimum properties
	/// required when saving an Inspection History Status
	/// </summary>
	public interface IInspectionHistoryInfo
	{
		/// <summary>
		/// Specific history id to pass to the server
		/// to update the server-side record
		/// </summary>
		int HistoryId { get; }

		/// <summary>
		/// Notes comments entered upon
		/// changing the inspection status
		/// </summary>
		string Notes { get; }

		/// <summary>
		/// Duration time which represents how long
		/// between the WorkStarted event and the Done event
		/// in MINUTES
		/// </summary>
		int? DurationInMinutes { get; }

		/// <summary>
		/// Gets/Sets the enum HistoryEvent which represents
		/// the type of status for the inspection
		/// </summary>
		HistoryEvent? Event { get; }

		/// <summary>
		/// Gets/sets the date of the history event. Unlike the other members it is settable, and as
		/// a DateTimeOffset it keeps its offset from UTC, which WorkStartedDateTime does not.
		/// </summary>
		DateTimeOffset HistoryDate { get; set; }

		/// <summary>
		/// Gets/sets the Employee who's performing the inspection status
		/// as a HistoryEvent.
		/// </summary>
		int? HistoryEmployeeId { get; }

		/// <summary>
		/// Gets the history employee's name -display only
		/// </summary>
		string HistoryEmployeeName { get; }

		/// <summary>
		/// Gets/sets the Employees whom performed an event.
		/// sitaution occurs with User pool when a co-assigned tech completes an inspecction
		/// this is different than the history employee for notation
		/// </summary>
		int? EmployeeUpdatedId { get; }

		/// <summary>
		/// Gets the employee's name that 
		/// performed the event
		/// </summary>
		string EmployeeUpdatedName { get; }

		/// <summary>
		/// the Id of the inspection that
		/// is being updated to which this record
		/// is attached
		/// </summary>
		int InspectionId { get; }

		/// <summary>
		/// Gets the date to when the WorkStarted event
		/// happened.
		/// Inspection Notes are populated with the details
		/// of the status events. This DateTime is used
		/// to represent the WorkStarted
		/// </summary>
		DateTime? WorkStartedDateTime { get; }

		/// <summary>
		/// Description Status of inspection,
		/// when saved in inspection history,
		/// when updating server side. only displayed in
		/// inspection notes.
		/// </summary>
		string Status { get; }
	}
}
