/*
 * Keeps note drafts in a dictionary on this instance and persists nothing, so drafts live only as
 * long as the instance does.
 */
using Mellatra.Core.ViewModels;
using System.Collections.Generic;

namespace Mellatra.Core.Infrastructure.Impl
{
    public class NoteDraftProviderImpl : INoteDraftProvider
    {
        public Dictionary<string, string> NoteDraft = new Dictionary<string, string>();

        /// <summary>
        /// Adds or overwrites, so a second call with the same key replaces the earlier text; keys
        /// are case-sensitive.
        /// </summary>
        public void AddNoteDraft(string key, string noteText)
        {
            if (!NoteDraft.ContainsKey(key))
            {
                NoteDraft.Add(key, noteText);
            }
            else
            {
                NoteDraft[key] = noteText;
            }
        }

        public string GetNoteDraft(string key)
        {
            if (NoteDraft.ContainsKey(key))
            {
                return NoteDraft[key];
            } 

            // A missing key gives an empty string, not null, so call HasNoteDraft to tell a
            // missing draft from an empty one.
            return "";
        }

        public void RemoveNoteDraft(string key)
        {
            if (NoteDraft.ContainsKey(key))
            {
                NoteDraft.Remove(key);
            }
        }

        public bool HasNoteDraft(string key)
        {
            if (NoteDraft.ContainsKey(key))
            {
                return true;
            }

            return false;
        }

        public void ClearNoteDraft()
        {
            NoteDraft.Clear();
        }
    }
}
