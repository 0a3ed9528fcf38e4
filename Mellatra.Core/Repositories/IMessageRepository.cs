using Mellatra.Employees.Api.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Mellatra.Core.Repositories
{
	using Message = Mellatra.Employees.Api.Models.Message;

	/// <summary>
	/// Interface for MessageRepository.
	/// This repository can be used to send messages between Technicians and Dispatcher's regarding a work order.
	/// </summary>
	public interface IMessageRepository
	{
		/// <summary>
		/// Sends a remote message regarding a work order
		/// </summary>
		/// <param name="message">The Message</param>
		Task<SaveResult> Send(Message message);

		/// <summary>
		/// Views messages by the associted work order id
		/// </summary>
		/// <param name="workOrderID">The work order</param>
		Task<IEnumerable<Message>> GetByWorkOrder(int workOrderID);
	}
}
