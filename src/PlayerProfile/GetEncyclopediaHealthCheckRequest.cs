/*
 * Checks that the encyclopedia service answers by sending a GET to its health-check URL; the
 * response body is never read. It closes with success on any 2xx status, or with an error and the
 * status otherwise. The static IsPending flag is set in Start and cleared in Reset.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetEncyclopediaHealthCheckRequest : G2GRequest
    {
        public static bool IsPending;
        private static readonly string EncyclopediaHealthCheckEndPoint = "https://encyclopedia.example/healthcheck";

        public GetEncyclopediaHealthCheckRequest(Action<HttpRequest> dismissedAction) : base(dismissedAction)
        {

        }

        public void Start(HttpClient client)
        {
            base.Start();

            client.GetAsync(EncyclopediaHealthCheckEndPoint).ContinueWith(this.OnTaskEnded);

            IsPending = true;
        }

        protected override void Reset()
        {
            IsPending = false;
        }

        private void OnTaskEnded(Task<HttpResponseMessage> callbackTask)
        {
            try
            {
                var responseMessage = callbackTask.Result;

                // IsSuccessStatusCode is true for 200 to 299, so 204 counts as healthy and a
                // redirect that was not followed counts as failure.
                if (!responseMessage.IsSuccessStatusCode)
                {
                    this.Close(new Exception(), responseMessage.StatusCode);
                }
                else
                {
                    this.Close();
                }
            }
            catch (Exception e)
            {
                // A faulted or canceled GET throws from Result and closes with Continue as the
                // status.
                this.Close(e, System.Net.HttpStatusCode.Continue);
            }
        }
    }
}
