/*
 * Messenger message that carries a map of error texts keyed by string; Errors stays null until a
 * sender sets it.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Collections.Generic;

namespace Mellatra.Core.Message
{
    public class ErrorMessage : MvxMessage
    {
        public ErrorMessage (object sender) : base(sender)
        {

        }

        public IDictionary<string, string> Errors { get; set; }
    }
}
