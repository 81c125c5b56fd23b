/*
 * Three-state access outcome in which Undefined keeps "no decision" separate from an explicit
 * Deny.
 */
namespace Talmevio.Seltetec.Client.Security
{
    public enum SecurityAccess
    {
        Allow,
        Deny,
        Undefined
    }
}
