using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    /// <summary>
    /// Thrown for a response whose status is not the one the call expects. A 204 means the
    /// requested item does not exist.
    /// </summary>
    public class ApiException : Exception
    {
        public int StatusCode { get; private set; }

        public ApiException(string message, int statusCode, Exception innerException = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
        }
    }
}
