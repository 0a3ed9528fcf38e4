/*
 * Defines the data shapes for communications: a communication with its channels, sender and
 * status, plus the calls and recipients linked to it. It also holds per-response statistics,
 * reusable templates, a template filter and communication types. CommunicationService reads and
 * saves these types. Only CommunicationTemplateQuery has logic: it extends the base Query string
 * with a type filter.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class Communication
    {
        public int ID { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public CommunicationStatus Status { get; set; }
        public DateTime DateSent { get; set; }
        public DateTime DateCompleted { get; set; }
        public bool IsSms { get; set; }
        public bool IsEmail { get; set; }
        public bool IsVoice { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public string SenderPhone { get; set; }
        /// <summary>
        /// Gives the enum member name of Status, so a value with no named member shows as its
        /// number instead.
        /// </summary>
        public string StatusText => Status.ToString();

        #region properties added for SaveCommunication request
        public bool IsTest { get; set; }
        public bool SendToContacts { get; set; }
        public int EmployeeSentID { get; set; }
        public string EmployeeSentFirstName { get; set; }
        public string EmployeeSentLastName { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Response1 through Response5 are five fixed slots, and CommunicationStatistics and
        /// CommunicationTemplate use the same five-slot numbering.
        /// </summary>
        public string Response1 { get; set; }
        public string Response2 { get; set; }
        public string Response3 { get; set; }
        public string Response4 { get; set; }
        public string Response5 { get; set; }
        public int PropertyID { get; set; }
        public int BuildingID { get; set; }
        public int AreaID { get; set; }
        public int TenantID { get; set; }
        public int TypeID { get; set; }
        public int TemplateID { get; set; }
        /// <summary>
        /// An array of EmployeeRole values sent with the save request; it stays null unless a
        /// caller sets it.
        /// </summary>
        public EmployeeRole[] RolesToDispatch { get; set; }
        public string PropertyName { get; set; }
        #endregion
    }

    /// <summary>
    /// One entry in a recipient's Calls array, holding the device type and address, completion
    /// time, and response id and text; its Status is a plain string, unlike the enum on
    /// Communication.
    /// </summary>
    public class CommunicationCall
    {
        public string Status { get; set; }
        public DateTime DateTimeCompleted { get; set; }
        public int ResponseId { get; set; }
        public string ResponseText { get; set; }
        public CommunicationDeviceType DeviceType { get; set; }
        public string DeviceAddress { get; set; }
    }

    /// <summary>
    /// Targeting filter with property, building, area and tenant ids, a contact flag and dispatch
    /// roles, matching the save-request fields on Communication.
    /// </summary>
    public class CommunicationCriteria
    {
        public int PropertyID { get; set; }
        public int BuildingID { get; set; }
        public int AreaID { get; set; }
        public int TenantID { get; set; }
        public bool SendToContact { get; set; }
        public EmployeeRole[] DispatchRoles { get; set; }
    }

    /// <summary>
    /// Base recipient record; Name is virtual, so EmployeeRecipient computes it from name parts
    /// while ContactRecipient keeps the stored value.
    /// </summary>
    public class CommunicationRecipient
    {
        public int ID { get; set; }
        public int CommunicationID { get; set; }
        public virtual string Name { get; set; }
        public CommunicationCall[] Calls { get; set; }
    }

    /// <summary>
    /// Holds totals across recipients and calls, plus the text, count and float percentage for each
    /// of five responses; nothing here derives the percentages.
    /// </summary>
    public class CommunicationStatistics
    {
        public int TotalRecipients { get; set; }
        public int TotalCalls { get; set; }
        public int TotalCompleted { get; set; }
        public int TotalFailed { get; set; }
        public int TotalPending { get; set; }
        public string Response1Text { get; set; }
        public int Response1Responses { get; set; }
        public float Response1Percentage { get; set; }
        public string Response2Text { get; set; }
        public int Response2Responses { get; set; }
        public float Response2Percentage { get; set; }
        public string Response3Text { get; set; }
        public int Response3Responses { get; set; }
        public float Response3Percentage { get; set; }
        public string Response4Text { get; set; }
        public int Response4Responses { get; set; }
        public float Response4Percentage { get; set; }
        public string Response5Text { get; set; }
        public int Response5Responses { get; set; }
        public float Response5Percentage { get; set; }
    }

    public class CommunicationTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public string SenderPhone { get; set; }
        public bool IsSms { get; set; }
        public bool IsEmail { get; set; }
        public bool IsVoice { get; set; }
        public string Response1 { get; set; }
        public string Response2 { get; set; }
        public string Response3 { get; set; }
        public string Response4 { get; set; }
        public string Response5 { get; set; }
    }

    /// <summary>
    /// Adds a communication type filter to the base Query string.
    /// </summary>
    public class CommunicationTemplateQuery : Query
    {
        public int TypeID { get; set; }

        public override string ToQueryString()
        {
            var sb = new System.Text.StringBuilder(base.ToQueryString());

            // Only positive ids are written: TypeID 7 appends "&typeid=7", while the default 0
            // leaves the base string unchanged.
            if (TypeID > 0) sb.AppendFormat("&typeid={0}", TypeID);

            return sb.ToString();
        }
    }

    public class CommunicationType
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
