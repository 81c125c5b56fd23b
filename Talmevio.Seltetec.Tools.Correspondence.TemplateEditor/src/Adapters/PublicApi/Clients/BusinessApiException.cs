namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    /// <summary>
    /// A call the server refused for business reasons, carrying the result it still returned and
    /// the reasons.
    /// </summary>
    public class BusinessApiException<TResult> : ApiException
    {
        public TResult Result { get; private set; }

        public string[] BusinessErrors { get; private set; }

        public BusinessApiException(string message, int statusCode, TResult result, string[] businessErrors)
            : base(message, statusCode)
        {
            Result = result;
            BusinessErrors = businessErrors;
        }
    }
}
