using Mellatra.Core.ViewModels;
using Mellatra.Core.Views.Inspections;
using Mellatra.Employees.Api.Client.v2Models.Inspections.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for InspectionTemplateRepository
	/// Applies only to Inspection Templates
	/// </summary>
	public interface IInspectionTemplateRepository
	{
		/// <summary>
		/// Get sections of a selected inspection based on inspection id and selected area
		/// </summary>
		/// <returns>SectionList of Inspection template</returns>
		Task<IEnumerable<SectionList>> GetSections(int inspectionId, int selectedAreaId);

		/// <summary>
		/// Gets scale definition list with the given template id
		/// this applies for inspection template only.
		/// </summary>
		/// <returns>ScaleDefinitionVM</returns>
		Task<IEnumerable<ScaleDefinitionVM>> GetScaleDefinitionList(int templateId);

		/// <summary>
		/// Gets list of templates available to user
		/// across all properties
		/// </summary>
		/// <returns>List of Generic list view</returns>
		Task<IEnumerable<GenericListView>> GetList();

		/// <summary>
		/// Gets list of templates available to user with the given property id
		/// </summary>
		Task<IEnumerable<GenericListView>> GetTemplatesByPropertyId(int propertyId);
	}
}
