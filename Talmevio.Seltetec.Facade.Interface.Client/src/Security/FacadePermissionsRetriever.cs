/*
 * Asks the facade service what access the current user has under a resource root, and returns the
 * first cell of the reply's access table as a string. The sync and async paths build the same
 * single-request message and parse the reply with the same method; they differ only in how the
 * message is sent. Each parsed reply overwrites DiagnosticDetail, so it describes only the latest
 * response.
 */
using System;
using System.Threading.Tasks;

using Talmevio.Seltetec.Client.Security;

namespace Talmevio.Seltetec.Facade.Interface.Client.Security
{
    public class FacadePermissionsRetriever : IPermissionsRetriever
    {
        public string DiagnosticDetail { get; set; } = "";

        public string DiscoverAccess(string resourceRoot)
        {
            return ProcessDiscoverAccessResponse(
                FacadeUtility.Instance.SendMessage(
                    CreateDiscoverAccessMessage(resourceRoot), ErrorHandling.FacadeErrorHandler.WithDescriptiveText));
        }

        public async Task<string> DiscoverAccessAsync(string resourceRoot)
        {
            var response = await FacadeUtility.Instance.SendMessageAsync(CreateDiscoverAccessMessage(resourceRoot), ErrorHandling.FacadeErrorHandler.WithDescriptiveText);
            return ProcessDiscoverAccessResponse(response);
        }

        private static FacadeMessage CreateDiscoverAccessMessage(string resourceRoot)
        {
            var message = FacadeUtility.Instance.CreateMessage();
            var request = new FacadeRequest
            {
                ContractName = "Seltetec:DiscoverAccess",
                ActionType = "Retrieve"
            };
            // If the utility instance or the current user is null, the user id falls back to its
            // type's default value, and the request is still sent.
            request.Parameters.AddWithValue("seltetecUserId", (FacadeUtility.Instance?.CurrentSeltetecUser?.UserID).GetValueOrDefault());
            request.Parameters.AddWithValue("resource", resourceRoot);
            request.Parameters.AddWithValue("depth", -1);
            message.Requests.Add(request);
            return message;
        }

        private string ProcessDiscoverAccessResponse(FacadeResponseCollection responseCollection)
        {
            // Only the first response in the collection is examined.
            if (responseCollection[0].Body.Tables.Contains("seltetec:DiscoverAccess"))
            {
                var discoverAccess = responseCollection[0].Body.Tables["seltetec:DiscoverAccess"];
                if (discoverAccess.Rows.Count > 0)
                {
                    // The cell is cast with as, so a non-string value gives null both here and in
                    // the return value rather than throwing.
                    DiagnosticDetail = discoverAccess.Rows[0][0] as string;
                    return discoverAccess.Rows[0][0] as string;
                }
                else
                {
                    // Both failure paths set DiagnosticDetail before throwing, so a caller that
                    // catches the InvalidOperationException can still read why it failed.
                    DiagnosticDetail = "FAILURE, No rows";
                    throw new InvalidOperationException();
                }
            }
            else
            {
                DiagnosticDetail = "FAILURE, no Seltetec:DiscoverAccess table in response";
                throw new InvalidOperationException();
            }
        }

        public void Dispose() { }
    }
}
