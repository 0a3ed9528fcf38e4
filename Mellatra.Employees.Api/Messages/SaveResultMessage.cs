/*
 * Result of a save operation: a success flag, the entity ID and per-property errors, plus the
 * standard error texts.
 */
namespace Mellatra.Messages
{
    public class SaveResultMessage : IMellatraMessage
    {
        public SaveResultMessage()
        {
            // A new result reports success until Success is set false, and Errors stays null until
            // it is assigned.
            Success = true;
        }

        public bool Success { get; set; }

        public int EntityID { get; set; }

        public SaveResultMessageError[] Errors { get; set; }
    }

    public class SaveResultMessageError
    {
        public string Property { get; set; }

        /// <summary>
        /// These constants are the standard texts for ErrorMessage.
        /// </summary>
        public const string NotFoundMsg = "Not Found";
        public const string InvalidValueMsg = "Invalid Value";
        public const string NullOrEmptyMsg = "Null Or Empty";
        public const string UniqueMsg = "Unique Constraint Violation";
        public const string UnAllowedMsg = "Action Not Allowed";

        public string ErrorMessage { get; set; }
    }
}
