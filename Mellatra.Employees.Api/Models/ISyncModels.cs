/*
 * Contract for synced records: an integer ID and a DateTime for the last update.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
	public interface ISyncModel
	{
		int ID { get; }

		DateTime DateUpdated { get; }
	}
}
