namespace Mellatra.Model
{
    /// <summary>
    /// Represents the context of an operation.
    /// </summary>
    public class ContextImpl : IContext
    {
        /// <summary>
        /// The ID of the user making the operation.
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// The ID of the company making the opertion.
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// The user type making the operation.
        /// </summary>
        public UserType UserType { get; set; }

        /// <summary>
        /// No format is enforced for Partition or Locale; they are stored as given.
        /// </summary>
        public string Partition { get; set; }

        public string Locale { get; set; }
    }
}
