using System;
using System.Collections.Generic;

namespace Mellatra.Core
{
    /// <summary>
    /// Represents a ValidationResult ... a collection of invalid fields and the resultant error message
    /// </summary>
    public class SaveResult
    {
        /// <summary>
        /// Is the save result valid
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// The entity that returned in this save result
        /// If the entity is not null, the save will typically be an insert
        /// </summary>
        public object Entity { get; private set; }

        /// <summary>
        /// The collection of validation errors
        /// </summary>
        public IDictionary<string, string> Errors { get; private set; }

        /// <summary>
        /// Create a new instance. Constructor will set IsValid to true
        /// </summary>
        public SaveResult(object entity = null)
        {
            // A new result is valid until AddInvalid is called. Nothing shown here sets IsValid
            // back to true.
            this.IsValid = true;
            this.Entity = entity;
            this.Errors = new Dictionary<string, string>();
        }

        /// <summary>
        /// Adds a new invalid result to the underlying collection of invalid fields and 
        /// error messages. Sets IsValid to false
        /// </summary>
        /// <param name="property"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public SaveResult AddInvalid(string property, string errorMessage)
        {
            // A second message for the same property is appended, e.g. "Required" then "Too long"
            // gives "Required. Too long". A null property throws from the dictionary.
            if (Errors.ContainsKey(property))
            {
                Errors[property] = Errors[property] + ". " + errorMessage;
            }
            else
            {
                this.Errors.Add(property, errorMessage);
            }
            this.IsValid = false;

            // Returns this instance so calls can be chained.
            return this;
        }

        /// <summary>
        /// Returns a string representation of the save result. If the result is valid,
        /// this will simple return the base.ToString(). If invalid, this will return a string
        /// consisting of the error messages. This is useful for logging and error handling
        /// including interop with JavaScript
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // For a valid result this is the type name from object.ToString.
            if (IsValid)
                return base.ToString();

            var errorMsgs = string.Empty;

            Errors.Each(x =>
                            {
                                // Each message is followed by a newline, so invalid output always
                                // ends with one.
                                errorMsgs = errorMsgs + x.Value + Environment.NewLine;
                            });

            return errorMsgs;
        }
    }
}
