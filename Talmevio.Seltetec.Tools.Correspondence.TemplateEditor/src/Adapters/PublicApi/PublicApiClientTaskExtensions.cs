/*
 * Wraps API client tasks so that some expected failures become ordinary results, while every other
 * exception is still rethrown.
 */
using System;
using System.Threading.Tasks;
using Clients = Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi {
    public static class PublicApiClientTaskExtensions {
        /// <summary>
        /// On a fault, Handle rethrows an AggregateException holding every inner exception that is
        /// not an ApiException with status 204. If all of them are 204 (no content), the task
        /// yields null.
        /// </summary>
        public static Task<TResult> AllowingNull<TResult>(this Task<TResult> task) where TResult : class {
            return task.ContinueWith((t) => {
                if(t.IsFaulted) {
                    task.Exception.Handle(exception => (exception as Clients.ApiException)?.StatusCode == 204);

                    return default(TResult);
                }

                return t.Result;
            });
        }

        /// <summary>
        /// Each BusinessApiException&lt;TResult&gt; is handled: its carried Result is kept and its
        /// BusinessErrors go to errorAction. Any other exception is rethrown.
        /// </summary>
        public static Task<TResult> CatchingBusinessErrors<TResult>(this Task<TResult> task, Action<string[]> errorAction = null) where TResult : class {
            return task.ContinueWith((t) => {
                TResult callResult = default(TResult);

                if (t.Exception != null) {
                    t.Exception.Handle((ex) => {
                        Clients.BusinessApiException<TResult> businessApiException = ex as Clients.BusinessApiException<TResult>;
                        if (businessApiException != null) {
                            callResult = businessApiException.Result;
                            errorAction?.Invoke(businessApiException.BusinessErrors);
                            return true;
                        }
                        return false;
                    });
                }

                // A result carried by a business exception takes priority, and otherwise the
                // task's own result is returned.
                return callResult ?? t.Result;
            });
        }
    }
}
