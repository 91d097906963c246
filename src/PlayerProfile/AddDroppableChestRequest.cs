/*
 * Posts the user's numeric id and a turn count to the droppable inventory endpoint, then closes
 * the request from the continuation. Start resets the base request, refills the reused content
 * builder and fires the POST without awaiting it. TaskEnded runs when that task finishes. It
 * closes plainly on 200. Otherwise it closes with the status code and, where the body is JSON, the
 * first entry of its ErrorMessages array as the message.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Analytics;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class AddDroppableChestRequest : G2GRequest
    {
        private static readonly string RequestEndPoint = $"{G2GRequest.DroppableEndPoint}/inventory";

        private PrismContentBuilder contentBuilder = new PrismContentBuilder(4096);

        public AddDroppableChestRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        public void Start(HttpClient client, string g2gId, int turnCount)
        {
            base.Start();

            this.contentBuilder.Clear();

            // int.Parse throws on a non-numeric id here in Start, before any request is sent, so
            // that exception reaches the caller and not TaskEnded.
            this.contentBuilder.Add("id_g2g_user", int.Parse(g2gId));
            this.contentBuilder.Add("turn_count", turnCount);

            HttpContent content = this.contentBuilder.BuildContent();
            // The continuation runs whether the POST succeeded, faulted or was canceled; a faulted
            // task throws from Result in TaskEnded and ends in the outer catch.
            client.PostAsync(RequestEndPoint, content).ContinueWith(TaskEnded);

        }

        private async void TaskEnded(Task<HttpResponseMessage> callbackTask)
        {
            try
            {
                HttpResponseMessage responseMessage = callbackTask.Result;

                if (responseMessage.StatusCode == HttpStatusCode.InternalServerError)
                {
                    // A 500 closes before the body is read.
                    this.Close(new Exception(), responseMessage.StatusCode);
                    return;
                }

                string responseText = await responseMessage.Content.ReadAsStringAsync();

                if (responseMessage.StatusCode == HttpStatusCode.OK)
                {
                    this.Close();
                    return;
                }

                try
                {
                    // Any other non-200 status is parsed as JSON; a missing ErrorMessages key or
                    // an empty array gives a null message.
                    JObject jsonResponse = JObject.Parse(responseText);

                    this.Close(new Exception(jsonResponse.GetValue("ErrorMessages")?.First?.ToString()), responseMessage.StatusCode);
                }
                catch
                {
                    var exception = new Exception();
                    Diagnostics.LogException(exception);
                    this.Close(exception, responseMessage.StatusCode);
                }
            }
            catch (Exception e)
            {
                Diagnostics.LogException(e);
                // HttpStatusCode.Continue (100) marks failures that have no usable response
                // status, such as a faulted task or a failed body read.
                this.Close(e, HttpStatusCode.Continue);
            }
        }
    }
}
