using System;

namespace Mellatra.Core.ViewModels.Contracts
{
	/// <summary>
	/// Common properties between inspection types
	/// </summary>
	public interface IInspectionGeneralInfo
	{
		/// <summary>
		/// Gets the Inspection template name - display only
		/// </summary>
		string TemplateName { get; }

		/// <summary>
		/// Gets the property name - display only
		/// </summary>
		string PropertyName { get; }

		/// <summary>
		/// Gets the building name - display only
		/// </summary>
		string BuildingName { get; }

		/// <summary>
		/// Gets the formatted Expected Completion date of
		/// inspection - display only
		/// </summary>
		string ExpectedCompletionDateFormatted { get; }

		/// <summary>
		/// Gets the date time of the expected completion date
		/// of the inspection
		/// </summary>
		DateTime ExpectedCompletionDateTime { get; }

		/// <summary>
		/// Gets the floor of the
		/// inspection
		/// </summary>
		string Floor { get; }

		/// <summary>
		/// Gets the property that indicates
		/// if we show the floor field or not
		/// </summary>
		bool ShowFloor { get; }
	}
}
