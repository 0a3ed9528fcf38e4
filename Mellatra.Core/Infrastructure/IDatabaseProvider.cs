/*
 * Declares the database lifecycle, the creation of connections and the building of
 * provider-specific parameters.
 */
using System.Data;

namespace Mellatra.Core.Infrastructure
{
	public interface IDatabaseProvider
	{
		void Create();
		void Drop();
		IDbConnection GetConnection(bool autoOpen = true);
		IDbDataParameter CreateParameter(string name, object value);
	}
}
