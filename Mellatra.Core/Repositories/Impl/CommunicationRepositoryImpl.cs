/*
 * Each public method runs a CommunicationService call, obtained from RemoteFactory.Create, inside
 * a task started on Task.Factory, so callers get a Task while the service call itself runs
 * synchronously on a worker thread. The methods share no state; the only cross-call flow is
 * Create, which runs Validate first and calls Save only when the SaveResult is still valid. Type
 * and template lists are reduced to ID/Name pairs for pickers, while the other methods pass the
 * service's objects straight through.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Mellatra.Core.Services;
using Mellatra.Core.ViewModels;
using Mellatra.Employees.Api.Models;
using Mellatra.Employees.Api.Client.Models;
using Mellatra.Employees.Api.Client;
using Mellatra.Employees.Api;

namespace Mellatra.Core.Repositories.Impl
{
	/// <summary>
	/// Communication repository implementation.
	/// </summary>

	public class CommunicationRepositoryImpl : ICommunicationRepository
	{
		public Task<Communication> GetByID(
			int communicationId)
		{
			return Task<Communication>.Factory.StartNew (() => {
				return RemoteFactory.Create<CommunicationService>().GetByID(communicationId);
			});
		}

		public Task<QueryResult<Communication>> Get(
			NotificationQuery query)
		{
			return Task<QueryResult<Communication>>.Factory.StartNew(() => {
				// Get is called through the GenericService<Communication> type, with null as its
				// second argument.
				return ((GenericService<Communication>)RemoteFactory.Create<CommunicationService>()).Get(query, null);
			});
		}

		public Task<QueryResult<ContactRecipient>> GetContactRecipientList(
			RecipientQuery query)
		{
			return Task<QueryResult<ContactRecipient>>.Factory.StartNew(() => {
				return RemoteFactory.Create<CommunicationService>().GetContactRecipientList(query, "contactlist");
			});
		}

		public Task<QueryResult<EmployeeRecipient>> GetEmployeeRecipientList(
			RecipientQuery query)
		{
			return Task<QueryResult<EmployeeRecipient>>.Factory.StartNew(() => {
				return RemoteFactory.Create<CommunicationService>().GetEmployeeRecipientList(query, "employeelist");
			});
		}

		public Task<ContactRecipient> GetContactRecipient(
			int recipientId)
		{
			return Task<ContactRecipient>.Factory.StartNew (() => {
				return RemoteFactory.Create<CommunicationService>().GetContactRecipient(recipientId);
			});
		}

		public Task<EmployeeRecipient> GetEmployeeRecipient(
			int recipientId)
		{
			return Task<EmployeeRecipient>.Factory.StartNew (() => {
				return RemoteFactory.Create<CommunicationService>().GetEmployeeRecipient(recipientId);
			});
		}

		public Task<RecipientCounts> GetRecipientCounts(
			int communicationId)
		{
			return Task<RecipientCounts>.Factory.StartNew (() => {
				return RemoteFactory.Create<CommunicationService>().GetRecipientCounts(communicationId);
			});
		}

		public Task<IEnumerable<GenericListView>> GetTypes()
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() => {
				// Select is deferred, so the ID/Name projection runs when the caller enumerates
				// the sequence, which can be after this task has completed.
				return RemoteFactory.Create<CommunicationService>().GetTypes().Select(x => new GenericListView() { ID = x.ID, Name = x.Name });
			});
		}

		public Task<IEnumerable<GenericListView>> GetTemplates(CommunicationTemplateQuery query)
		{
			return Task<IEnumerable<GenericListView>>.Factory.StartNew(() => {
				// Same deferred ID/Name projection as GetTypes, applied to the templates that
				// match the query.
				return RemoteFactory.Create<CommunicationService>().GetTemplates(query).Select(x => new GenericListView() { ID = x.ID, Name = x.Name });
			});
		}

		public Task<CommunicationTemplate> GetTemplateById(int id)
		{
			return Task<CommunicationTemplate>.Factory.StartNew(() => {
				return RemoteFactory.Create<CommunicationService>().GetTemplateById(id);
			});
		}

		public Task<CommunicationStatistics> GetStatisticsById(int id)
		{
			return Task<CommunicationStatistics>.Factory.StartNew(() => {
				return RemoteFactory.Create<CommunicationService>().GetStatisticsById(id);
			});            
		}

		/// <summary>
		/// Returns a SaveResult instead of throwing: validation and save failures both end up as
		/// invalid entries on the result.
		/// </summary>
		public Task<SaveResult> Create(Communication communication)
		{
			return Task<SaveResult>.Factory.StartNew(() => {
				// If any rule fails, the service is never contacted and the result carries only
				// the validation errors.
				var result = Validate(communication);
				if (result.IsValid)
				{
					// Save returns a task; the continuation records the outcome, and Wait blocks
					// this worker until the continuation has run, so the result is complete before
					// it is returned.
					RemoteFactory.Create<CommunicationService>().Save(communication).ContinueWith(x => {
						if (x.IsFaulted)
						{
							// A faulted save is turned into a localized critical error rather than
							// an exception reaching the caller.
							result.AddInvalid(AppGlobal.Resources.GetString("CriticalError"), AppGlobal.Resources.GetString("ErrorConnectingPeltatix"));
						}
						else
						{
							// A missing result or an ID of 0 is treated as a failed save even
							// though the task did not fault.
							if (x.Result == null || x.Result.ID == 0)
							{
								result.AddInvalid("Communication ID", "ErrorConnectingPeltatix");
							}
							else
							{
								// On success the new ID is written back onto the caller's
								// communication object.
								communication.ID = x.Result.ID;
							}
						}
					}).Wait();
				}
				return result;
			});
		}

		/// <summary>
		/// Runs every check and collects all failures instead of stopping at the first, so the
		/// caller can show every problem at once; each entry pairs a localized field name with a
		/// localized message.
		/// </summary>
		private SaveResult Validate(Communication communication)
		{
			var result = new SaveResult(communication);
			var maximumCharacters = 1000;
			var minimumCharacters = 3;

			if (string.IsNullOrEmpty(communication.Subject))
			{
				result.AddInvalid(AppGlobal.Resources.GetString("Subject"), AppGlobal.Resources.GetString("SubjectEmptyErrorMessage"));
			}
			else
			{
				// Subject must be 3 to 1000 characters inclusive: "Hi" (2) fails, "Hey" (3)
				// passes.
				if (communication.Subject.Length < minimumCharacters || communication.Subject.Length > maximumCharacters) result.AddInvalid(AppGlobal.Resources.GetString("Subject"), AppGlobal.Resources.GetString("Subject_save_result_validation"));
			}

			// A TypeID of 0 or below means no notification type was chosen.
			if (!(communication.TypeID > 0))
			{
				result.AddInvalid(AppGlobal.Resources.GetString("NotificationType"), AppGlobal.Resources.GetString("NotificationTypeNotSelected"));
			}

			// At least one of email, SMS or voice must be selected.
			if (!communication.IsEmail && !communication.IsSms && !communication.IsVoice)
			{
				result.AddInvalid(AppGlobal.Resources.GetString("DistributionChannel"), AppGlobal.Resources.GetString("NoDistributionChannelSelected"));
			}

			// Sender email and name are mandatory fields
			if (string.IsNullOrEmpty(communication.SenderName)) result.AddInvalid(AppGlobal.Resources.GetString("SenderName"), AppGlobal.Resources.GetString("Sender_Name_cannot_be_blank"));

			if (string.IsNullOrEmpty(communication.SenderEmail)) result.AddInvalid(AppGlobal.Resources.GetString("SenderEmail"), AppGlobal.Resources.GetString("Sender_Email_cannot_be_blank"));

			if (string.IsNullOrEmpty(communication.Message))
			{
				result.AddInvalid(AppGlobal.Resources.GetString("Message"), AppGlobal.Resources.GetString("MessageIsEmpty"));
			}
			else
			{
				// Message uses the same 3 to 1000 character range as Subject.
				if (communication.Message.Length < minimumCharacters || communication.Message.Length > maximumCharacters) result.AddInvalid(AppGlobal.Resources.GetString("Message"), AppGlobal.Resources.GetString("MessageLengthErrorMessage"));
			}

			// Responses are optional, each up to 100 characters, and must be filled in order; each
			// one checks only the response just before it.
			if (!string.IsNullOrEmpty(communication.Response1))
			{
				if (communication.Response1.Length > 100) result.AddInvalid(AppGlobal.Resources.GetString("Response1"), AppGlobal.Resources.GetString("Response1_maximum_characters_validation"));
			}

			if (!string.IsNullOrEmpty(communication.Response2))
			{
				if (communication.Response2.Length > 100) result.AddInvalid(AppGlobal.Resources.GetString("Response2"), AppGlobal.Resources.GetString("Response2_maximum_characters_validation"));
				if (string.IsNullOrEmpty(communication.Response1)) result.AddInvalid(AppGlobal.Resources.GetString("Response2"), AppGlobal.Resources.GetString("Response1_filled_prior_validation"));
			}

			if (!string.IsNullOrEmpty(communication.Response3))
			{
				if (communication.Response3.Length > 100) result.AddInvalid(AppGlobal.Resources.GetString("Response3"), AppGlobal.Resources.GetString("Response3_maximum_characters_validation"));
				// Example: Response2 empty and Response3 "Yes" adds only this Response3 error,
				// even when Response1 is also empty.
				if (string.IsNullOrEmpty(communication.Response2)) result.AddInvalid(AppGlobal.Resources.GetString("Response3"), AppGlobal.Resources.GetString("Response2_filled_prior_validation"));
			}

			if (!string.IsNullOrEmpty(communication.Response4))
			{
				if (communication.Response4.Length > 100) result.AddInvalid(AppGlobal.Resources.GetString("Response4"), AppGlobal.Resources.GetString("Response4_maximum_characters_validation"));
				if (string.IsNullOrEmpty(communication.Response3)) result.AddInvalid(AppGlobal.Resources.GetString("Response4"), AppGlobal.Resources.GetString("Response3_filled_prior_validation"));
			}

			if (!string.IsNullOrEmpty(communication.Response5))
			{
				if (communication.Response5.Length > 100) result.AddInvalid(AppGlobal.Resources.GetString("Response5"), AppGlobal.Resources.GetString("Response5_maximum_characters_validation"));
				if (string.IsNullOrEmpty(communication.Response4)) result.AddInvalid(AppGlobal.Resources.GetString("Response5"), AppGlobal.Resources.GetString("Response4_filled_prior_validation"));
			}

			return result;
		}
	}
}
