/*
 * Enums for reservation status, reservation history events, work order timing and resource
 * availability, mostly with explicit spaced numeric values.
 */
namespace Mellatra.Model.Reservations
{
    public enum ReservationStatus
    {
        RequiresTenantAuthorization = 100,
        RequiresApproval = 150,
        Reserved = 200,
        Cancelled = 300,
        Declined = 400,
        Rejected = 500,
    }

    public enum ReservationHistoryEvent
    {
        Submitted = 100,
        AuthorizedByTenant = 200,
        DeclinedByTenant = 300,
        Approved = 400,
        Rejected = 500,
        Cancelled = 600,
        CancellationCharge = 700,
        NoCancellationCharge = 800,
    }

    public enum ResourceWorkOrderTimingOptions
    {
        ReservationStart = 1,
        /// <summary>
        /// ReservationEnd gets 2, one more than the explicit 1 above it.
        /// </summary>
        ReservationEnd
    }

    public enum ResourceWorkOrderTimingModifiers
    {
        Before = 1,
        /// <summary>
        /// After is implicitly 2.
        /// </summary>
        After
    }

    public enum ResourceAvailabilityType
    {
        FirstComeFirstServe = 1,
        AvailableForReservation,
        /// <summary>
        /// The implicit values continue from 1, giving 2 and then 3.
        /// </summary>
        ExceptionToAvailability
    }
}
