/*
 * Adds nothing to SeltetecRuntimeDetails and inherits all of its values.
 */
namespace Talmevio.Seltetec.Common.Services
{
    public class SeltetecServiceRuntimeDetails : SeltetecRuntimeDetails
    {
    }
}
