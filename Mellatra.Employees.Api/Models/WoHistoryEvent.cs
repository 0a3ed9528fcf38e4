namespace Mellatra.Employees.Api.Models
{
	public enum WoHistoryEvent
	{
		/// <summary>
		/// Values have gaps. Core statuses use even numbers below 25, with 21 as the exception.
		/// From 100, named events sit on even numbers and EvtNNN placeholders on odd ones up to
		/// 139. Later events step by 2. Many mobile names alias earlier values: Assert and
		/// Acceptance equal Accepted (110), and AddNotes equals TimeTaken (136). ToString on an
		/// aliased value may return any of its names, so compare values, never names. New members
		/// need unused values.
		/// </summary>
		None = 0
		, Open = 6
		, Delayed = 10
		, Cancelled = 12
		, Completed = 14
		, Closed = 16
		, Verified = 18
		, Billed = 20
		, PendingReversalVerification = 21
		, Reversed = 22
		, ReversedBilled = 24

		,
		//     Work order was created.
		WorkOrderCreated = 100

		, Evt101 = 101

		,
		//     Work order was assigned to a resource.
		Assigned = 102

		, Evt103 = 103

		,
		//     Work order assigned to resource is in queue.
		Queued = 104

		, Evt105 = 105

		,
		//     Work order dispatched to tech.
		Dispatched = 106

		, Evt107 = 107

		,
		//     Tech has acknowledged the delivery of the work order.
		DeliveryConfirmed = 108

		, Evt109 = 109

		,
		//     Tech accepts the work order.
		Accepted = 110

		, Evt111 = 111

		,
		//     Tech rejects the work order.
		Rejected = 112

		, Evt113 = 113

		,
		//     Tech has marked the work order as in travelling.
		Travelling = 114

		, Evt115 = 115

		,
		//     Tech started work on the work order.
		Started = 116

		, Evt117 = 117

		,
		//     Tech updated the information about the work order.
		Updated = 118

		, Evt119 = 119

		,
		//     Tech has escalated the work order by one level.
		Escalated1 = 120

		, Evt121 = 121

		,
		//     Tech has escalated the work order by two levels.
		Escalated2 = 122

		, Evt123 = 123

		,
		//     Tech has escalated the work order by three levels.
		Escalated3 = 124

		, Evt125 = 125

		,
		//     Tech has reopened the work order.
		Reopened = 126

		, Evt127 = 127

		,
		//     Tech has reviewed the work order.
		Reviewed = 128

		, Evt129 = 129

		, Evt130 = 130

		, Evt131 = 131

		, Evt132 = 132

		, Evt133 = 133

		,
		//     Tech has snoozed the work order.
		Snoozed = 134

		, Evt135 = 135

		, TimeTaken = 136

		, Evt137 = 137

		, Evt138 = 138

		, Evt139 = 139
		//     Tech has forwarded the work order.
		, Forwarded = 140

		, DispatchFailed = 142

		, ForwardFailed = 144

		,
		//     Tech has approved the work order.
		Approved = 146

		,
		//     Tech has started an impairment work order.
		ImpairStarted = 148

		,
		//     Tech has stopped an impairment work order.
		ImpairStopped = 150

		, ImpairWarning = 152

		, ImpairMissed = 154

		, ImpairOverdue = 156

		, ImpairExtended = 158
		//     Tech has added notes to a work order.
		, Notes = 160

		// Names used by the mobile screens for the events above
		, Acceptance = Accepted
		, Assert = Accepted
		, Assign = Assigned
		, Assignment = Assigned
		, Cancel = Cancelled
		, Close = Closed
		, WorkOrderClosed = Closed
		, Completion = Completed
		, Delay = Delayed
		, Reject = Rejected
		, Start = Started
		, WorkCommence = Started
		, Travel = Travelling
		, StartTravel = Travelling
		, AddNotes = TimeTaken
		, ChargeTime = TimeTaken

		// Mobile events
		, Pending = 162
		, Progress = 164
		, Other = 166
		, PartOrdered = 168
		, PartReceived = 170
		, Pause = 172
		, Complete1 = 174
		, Complete2 = 176
		, Unassigned = 178
		, UnassignedEmp1 = 180
		, UnassignedEmp2 = 182
		, DollarAmount = 184
		, PartsTime = 186
	}
}
