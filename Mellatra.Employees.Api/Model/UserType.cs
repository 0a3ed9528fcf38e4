/*
 * Kinds of user with explicit values; None (0) is the default.
 */
namespace Mellatra.Model
{
    public enum UserType
    {
        None = 0,
        Employee = 1,
        Tenant = 2,
        Vendor = 3
    }
}
