/*
 * Declares resource text lookups by key with format arguments, by enum value, or by frequency and
 * period.
 */
using System;
using Mellatra.Employees.Api.Models;

namespace Mellatra.Core.Infrastructure
{
    public interface IResourceProvider
    {
        string GetString(String key, params Object[] format);
        string GetString(Enum @enum);
        string GetString(Frequency frequency, int period);
    }
}
