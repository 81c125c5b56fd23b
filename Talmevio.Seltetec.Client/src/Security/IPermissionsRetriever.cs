/*
 * Determines access for a resource root, either synchronously or asynchronously, returning a
 * string result, with DiagnosticDetail carrying extra detail from the lookup.
 */
using System;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.Security
{
    public interface IPermissionsRetriever
    {
        string DiagnosticDetail { get; }

        Task<String> DiscoverAccessAsync(string resourceRoot);

        String DiscoverAccess(string resourceRoot);        
    }
}
