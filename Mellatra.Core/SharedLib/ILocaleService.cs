/*
 * Exposes the current culture as a read-only CultureInfo through an interface.
 */
using System.Globalization;

namespace Mellatra.SharedLib
{
    public interface ILocaleService
    {
        CultureInfo Current { get; }
    }
}
