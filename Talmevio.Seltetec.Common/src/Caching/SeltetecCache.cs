using System.Web;
using System.Web.Caching;

namespace Talmevio.Seltetec.Common.Caching
{
	public static class SeltetecCache
	{
		/// <summary>
		/// Gets a simple reference to the current application cache.
		/// </summary>
		public static Cache Cache
		{
			// HttpRuntime.Cache is shared by the whole application domain and can be used outside
			// of a web request.
			get { return HttpRuntime.Cache; }
		}
	}
}
