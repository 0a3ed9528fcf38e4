namespace Mellatra.Model.Coi
{
    /// <summary>
    /// Represents an event that occurs regarding a COI document
    /// </summary>
    public enum CoiHistoryEvent
    {
        /// <summary>
        /// Initial submitting of the document
        /// </summary>
        Created = 10,
        /// <summary>
        /// Renewed document uploaded (replaces existing)
        /// </summary>
        Renewed = 20,
        /// <summary>
        /// Email sent out to vendor about upcoming expiration
        /// </summary>
        VendorExpiryEmail = 30,
        /// <summary>
        /// Email sent out to tenant manager(s) about upcoming expiration
        /// </summary>
        TenantExpiryEmail = 40,
        /// <summary>
        /// Email sent out to employee(s) about upcoming expiration
        /// </summary>
        EmployeeExpiryEmail = 50,
        /// <summary>
        /// Tenant activated vendor account (or vendor added new employee)
        /// </summary>
        Activated = 60,
        /// <summary>
        /// System or tenant manager inactivated account
        /// </summary>
        Inactivated = 70,
        // <summary>
        // New document uploaded by tenant manager on behalf of vendor
        // </summary>
        DocumentUploaded = 80,
        /// <summary>
        /// Document has reached expiration date
        /// </summary>
        Expired = 90
    }

    /// <summary>
    /// Each member has an explicit value, so its number stays fixed if members are reordered or new
    /// ones are inserted. Any value other than Compliant, including Waived, fails an equality check
    /// against Compliant.
    /// </summary>
    public enum ComplianceType
    {
        /// <summary>
        /// NotCompliant is 0, so an unset or default ComplianceType value reads as NotCompliant.
        /// </summary>
        NotCompliant = 0,
        Compliant = 1,
        Waived = 2
    }
}
