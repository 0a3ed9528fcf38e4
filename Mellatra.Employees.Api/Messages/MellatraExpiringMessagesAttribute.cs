/*
 * Attribute for an interface or class that carries an optional expiry span. The parameterless form
 * leaves ExpiryTime null.
 */
using System;

namespace Mellatra.Messages
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MellatraExpiringMessageAttribute : Attribute
    {
        public TimeSpan? ExpiryTime { get; private set; }

        public MellatraExpiringMessageAttribute()
        {
            ExpiryTime = null;
        }

        public MellatraExpiringMessageAttribute(string timeSpan)
        {
            // TimeSpan.Parse throws on text it cannot read, and the failure appears when the
            // attribute is constructed through reflection.
            ExpiryTime = TimeSpan.Parse(timeSpan);
        }

        public MellatraExpiringMessageAttribute(TimeSpan timeSpan)
        {
            ExpiryTime = timeSpan;
        }

        public MellatraExpiringMessageAttribute(int secondsToExpire)
        {
            // For example, 90 gives one minute thirty seconds.
            ExpiryTime = TimeSpan.FromSeconds(secondsToExpire);
        }
    }
}
