using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	/// <summary>
	/// Interface for CommunicationRepository.
	/// This repository can be used to:
	/// 1. Send communication notifiactions to contacts and/or employees
	/// 2. Manage outstand communications prior to sending notifications
	/// 3. Retrieve information on log for insights and reporting
	/// </summary>
	public interface ICommunicationRepository
	{
		/// <summary>
		/// Gets list of communications based on the query args
		/// </summary>
		/// <param name="query">NotificationQuery</param>
		/// <returns>QueryResult with results and total count</returns>
		Task<Employees.Api.Models.QueryResult<Employees.Api.Models.Communication>> Get(Employees.Api.Client.Models.NotificationQuery query);

		/// <summary>
		/// Gets the full information of a communication by CommunicationId
		/// including recipient details and template
		/// </summary>
		/// <param name="communicationId">Id of the Communciation item</param>
		/// <returns>Communication</returns>
		Task<Communication> GetByID(int communicationId);

		/// <summary>
		/// Gets the list of NotificationTypes from the database
		/// </summary>
		/// <returns>enumerable list of GenericListData</returns>
		Task<IEnumerable<GenericListView>> GetTypes();

		/// <summary>
		/// Gets a list of templates based on the query,
		/// will only return the template basic data
		/// </summary>
		/// <param name="query">QueryModel</param>
		/// <returns>enumerable list of GenericListData</returns>
		Task<IEnumerable<GenericListView>> GetTemplates(CommunicationTemplateQuery query);

		/// <summary>
		/// Gets a template with all information
		/// </summary>
		/// <param name="id">Id of the template</param>
		/// <returns>CommunicationTemplate</returns>
		Task<CommunicationTemplate> GetTemplateById(int id);

		/// <summary>
		/// Gets the number recipients and total notifications of a communication
		/// </summary>
		/// <param name="id">Id of the communict</param>
		/// <returns>CommunicationStatistics</returns>
		Task<CommunicationStatistics> GetStatisticsById(int id);

		/// <summary>
		/// Creates a notification
		/// </summary>
		/// <param name="communication">Communication parameters</param>
		/// <returns>SaveResult</returns>
		Task<SaveResult> Create(Communication communication);

		/// <summary>
		/// Gets a list of contact recipient for a specific communication Id
		/// </summary>
		/// <param name="query">Query args</param>
		/// <returns>List of ContactRecipients</returns>
		Task<QueryResult<ContactRecipient>> GetContactRecipientList(RecipientQuery query);

		/// <summary>
		/// Gets a list of employee recipients for a specific communication Id
		/// </summary>
		/// <param name="query">Query args</param>
		/// <returns>List of EmployeeRecipients</returns>
		Task<QueryResult<EmployeeRecipient>> GetEmployeeRecipientList(RecipientQuery query);

		/// <summary>
		/// Gets the ContactRecipient, and the contact's Tenant attribute, by recipientId.
		/// will include status and error message and all attributes required to send notifiacation again.
		/// </summary>
		/// <param name="recipientId">Id of the ContactRecipient</param>
		/// <returns>ContactRecipient</returns>
		Task<ContactRecipient> GetContactRecipient(int recipientId);

		/// <summary>
		/// Gets the EmployeeRecipient full information by recipientId.
		/// will include status and error message and all attributes required to send notifiacation again.
		/// </summary>
		/// <param name="recipientId">Id of the EmployeeRecipient</param>
		/// <returns>EmployeeRecipient</returns>
		Task<EmployeeRecipient> GetEmployeeRecipient(int recipientId);

		/// <summary>
		/// Gets a summary of sucessful, failed, cancelled, and suppressed and total counts of recipient
		/// </summary>
		/// <returns>RecipientCounts</returns>
		Task<RecipientCounts> GetRecipientCounts(int communicationId);
	}
}
