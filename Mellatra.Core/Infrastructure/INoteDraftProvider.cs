/*
 * Declares a store of note drafts keyed by string, which can be read, added, checked, removed and
 * cleared.
 */
namespace Mellatra.Core.Infrastructure
{
	public interface INoteDraftProvider
	{
        string GetNoteDraft(string key);
        void RemoveNoteDraft(string key);
        void AddNoteDraft(string key, string value);
        bool HasNoteDraft(string key);
        void ClearNoteDraft();
	}
}
