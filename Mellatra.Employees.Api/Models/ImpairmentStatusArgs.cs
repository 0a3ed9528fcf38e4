/*
 * Carries an impairment status with its DateToCompleteImpairment.
 */
using System;

namespace Mellatra.Employees.Api.Models
{
    public class ImpairmentStatusArgs
    {
        public ImpairmentStatus Status { get; set; }
        public DateTime DateToCompleteImpairment { get; set; }
    }
}
