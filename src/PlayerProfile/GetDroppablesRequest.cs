/*
 * Lists a user's droppables from the droppable service and keeps the ids of the unlocked ones in
 * UnlockedDroppables. Start creates or clears that list before firing the GET, so it holds only
 * the results of this call. TaskEnded fills the list and closes on 200. Otherwise it closes with
 * the status and the first ErrorMessages entry. IsPending is static and shared by every instance;
 * it is set in Start and cleared in Reset.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Newtonsoft.Json;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetDroppablesRequest : G2GRequest
    {
        public static bool IsPending = false;

        private static readonly string RequestEndPoint = $"{G2GRequest.DroppableEndPoint}/droppables/";

        /// <summary>
        /// Filled from the continuation while the request runs, so it should be read once the
        /// request has closed.
        /// </summary>
        public List<int> UnlockedDroppables;

        public GetDroppablesRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        public void Start(HttpClient client, string g2gId)
        {
            base.Start();

            string endPoint = RequestEndPoint + g2gId;

            // The list is reused across calls rather than replaced, so any reference taken earlier
            // sees it emptied here.
            if (this.UnlockedDroppables == null)
            {
                this.UnlockedDroppables = new List<int>();
            }
            else
            {
                this.UnlockedDroppables.Clear();
            }

            client.GetAsync(endPoint).ContinueWith(TaskEnded);
            IsPending = true;
        }

        protected override void Reset()
        {
            base.Reset();
            IsPending = false;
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
                    JArray jsonResponse = JArray.Parse(responseText);
                    
                    int count = jsonResponse.Count;

                    for (int i = 0; i < count; i++)
                    {
                        // Id is a ushort, so a unique_id outside 0 to 65535 fails conversion and
                        // closes through the outer catch.
                        DroppableResponse platformDropResponse= jsonResponse[i].ToObject<DroppableResponse>();

                        // Locked entries are skipped; an empty array closes with an empty list,
                        // and the kept ids stay in reply order.
                        if (platformDropResponse.IsUnlocked == true)
                        {
                            this.UnlockedDroppables.Add(platformDropResponse.Id);
                        }
                    }
                    this.Close();
                }
                else
                {
                    // A non-JSON error body throws here and closes through the outer catch with
                    // Continue.
                    JObject jsonresponse = JObject.Parse(responseText);

                    this.Close(new Exception(jsonresponse.GetValue("ErrorMessages")?.First?.ToString()), responseMessage.StatusCode);
                }
            }

            catch (Exception e)
            {
                Diagnostics.LogException(e);
                this.Close(e, HttpStatusCode.Continue);
            }
        }


        /// <summary>
        /// Maps one element of the droppables array by its JSON names.
        /// </summary>
        private struct DroppableResponse
        {
            [JsonProperty("unique_id")]
            public ushort Id;
            
            [JsonProperty("is_unlocked")]
            public bool IsUnlocked;

            [JsonProperty("id_type")]
            public int IdType;
        }
    }
}
