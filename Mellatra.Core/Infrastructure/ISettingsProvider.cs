/*
 * Declares a string key–value settings store with initialization, flushing and an optional default
 * on read.
 */
namespace Mellatra.Core.Infrastructure
{
	public interface ISettingsProvider
	{
		void Initialize();
		void Flush();
		void Remove(string key);
		void Clear();
		void SetValue(string key, string value);
		string GetValue (string key, string defaultValue = null);
		bool HasKey (string key);
	}
}
