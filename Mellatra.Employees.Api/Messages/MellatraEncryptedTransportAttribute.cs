/*
 * Marker attribute without data, applicable once to a property or field.
 */
using System;

namespace Mellatra.Messages
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class MellatraEncryptedTransportAttribute : Attribute
    {
    }
}
