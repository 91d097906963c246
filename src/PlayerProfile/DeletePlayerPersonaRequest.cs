/*
 * Sends a DELETE for a user's profile on the persona service and closes the request from the
 * continuation. It closes plainly on 200, or with the status and the first ErrorMessages entry
 * otherwise. The static IsPending flag is set in Start and cleared as soon as the continuation
 * runs, whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.PlayerProfile
{
    class DeletePlayerPersonaRequest : G2GRequest
    {
        public static bool IsPending = false;

        private static readonly string RequestEndPoint = $"{G2GRequest.PersonaEndPoint}/user-profile/";

        public DeletePlayerPersonaRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        public void Start(HttpClient client, int g2gId)
        {
            base.Start();

            // The numeric id is appended right after the trailing slash, so id 42 gives a path
            // ending in user-profile/42.
            string endPoint = RequestEndPoint + g2gId.ToString();

            
            client.DeleteAsync(endPoint).ContinueWith(TaskEnded);

            IsPending = true;
        }

        private async void TaskEnded(Task<HttpResponseMessage> task)
        {
            IsPending = false;
            try
            {
                HttpResponseMessage response = task.Result;
                string responseText = await response.Content.ReadAsStringAsync();

                // The body is parsed before the status is checked, so a non-JSON reply, even with
                // 200, ends in the outer catch and closes with status Continue.
                JObject jsonresponse = JObject.Parse(responseText);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    this.Close();
                }
                else
                {
                    string errorMessage = string.Empty;
                    try
                    {
                        errorMessage = jsonresponse.GetValue("ErrorMessages")?.First?.ToString();
                    }
                    catch
                    {
                        // If reading ErrorMessages throws, the fixed text SERVERERROR is used as
                        // the message instead.
                        errorMessage = "SERVERERROR";
                    }

                    this.Close(new Exception(errorMessage), response.StatusCode);
                }
            }

            catch (Exception)
            {
                // The caught exception is not passed on; an empty exception with Continue as the
                // status is used.
                this.Close(new Exception(), HttpStatusCode.Continue);
            }
        }
    }
}
