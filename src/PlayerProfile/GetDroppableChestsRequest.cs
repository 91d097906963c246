/*
 * Fetches a user's chest inventory from the droppable service and writes the locked count for each
 * chest type into a dictionary owned by the caller. Start stores the caller's dictionary, zeroes
 * types 0 to 2 in it and fires the GET. TaskEnded fills the dictionary on 200 and closes. Because
 * the dictionary is shared, the caller sees the zeroed values at once, and the server values only
 * after the request has closed successfully.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net;
using Cyrotor.Mercury;
using Newtonsoft.Json;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetDroppableChestsRequest : G2GRequest
    {
        public static bool IsPending = false;

        private static readonly string RequestEndPoint = $"{G2GRequest.DroppableEndPoint}/inventory/";

        /// <summary>
        /// The same instance as the caller's dictionary, so a write here is a write to the caller's
        /// data.
        /// </summary>
        private Dictionary<int, int> chestCountByType;
        
        public GetDroppableChestsRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        /// <summary>
        /// The dictionary passed by ref is stored, never replaced, so the caller keeps its own
        /// instance.
        /// </summary>
        public void Start(HttpClient client, string g2gId, ref Dictionary<int, int> chestCountByType)
        {
            base.Start();

            string endPoint = RequestEndPoint + g2gId;

            this.chestCountByType = chestCountByType;
            // Zeroing first means types missing from the reply read as 0, rather than keeping a
            // count from an earlier call.
            this.InitializeNumberOfChestsAvailable();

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

                // A 500 closes before the body is read.
                if (responseMessage.StatusCode == HttpStatusCode.InternalServerError) 
                {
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
                        ChestTypeResponse chestTypeResponse = jsonResponse[i].ToObject<ChestTypeResponse>();
                        
                        // Only ChestsLocked is stored. The indexer adds types beyond 0 to 2 and
                        // overwrites repeats, so the last entry for a type wins; for example
                        // [{id_chest_type:1, chests_locked:2}] leaves {0:0, 1:2, 2:0}.
                        this.chestCountByType[chestTypeResponse.IdChestType] = chestTypeResponse.ChestsLocked;
                    }

                    this.Close();
                    return;
                }

                // Error bodies must be a JSON object; anything else throws here, and the outer
                // catch then closes with Continue.
                JObject jsonresponse = JObject.Parse(responseText);

                this.Close(new Exception(jsonresponse.GetValue("ErrorMessages")?.First?.ToString()), responseMessage.StatusCode);
            }
            catch (Exception e)
            {
                Diagnostics.LogException(e);
                // Continue marks failures with no usable status, such as a faulted GET or a body
                // that fails to parse.
                this.Close(e, HttpStatusCode.Continue);
            }
        }

        private void InitializeNumberOfChestsAvailable()
        {
            // Only types 0, 1 and 2 are preset.
            for (int chestTypeIndex = 0; chestTypeIndex < 3; chestTypeIndex++)
            {
                this.chestCountByType[chestTypeIndex] = 0;
            }
        }

        /// <summary>
        /// Maps one element of the inventory array through its snake_case JSON names.
        /// </summary>
        private struct ChestTypeResponse
        {
            [JsonProperty("id_chest_type")]
            public int IdChestType;

            [JsonProperty("chests_count")]
            public int ChestsCount;

            [JsonProperty("chests_locked")]
            public int ChestsLocked;

            [JsonProperty("chests_unlocked")]
            public int ChestsUnlocked;
        }
    }
}
