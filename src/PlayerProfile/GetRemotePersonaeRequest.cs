/*
 * Fetches a user's persona statuses from the persona service and copies every property of the
 * returned JSON object into StatusPerInfluencerPersona, mapping each name to an integer value.
 * Start clears the dictionary and fires the GET. VerifyPersonae closes with success on 200, and
 * with the status otherwise, without reading an error message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cyrotor.Mercury;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetRemotePersonaeRequest : G2GRequest
    {
        private static string endPointPersonaList = "https://personas.service.example/users/{0}";

        /// <summary>
        /// Created once per instance and cleared on each Start, so the same dictionary is reused
        /// across calls.
        /// </summary>
        public Dictionary<string, int> StatusPerInfluencerPersona = new Dictionary<string, int>();

        private HttpClient client;

        public GetRemotePersonaeRequest(Action<HttpRequest> dismissedAction): base(dismissedAction)
        {

        }

        public void Start(HttpClient client, string userId)
        {
            this.client = client;
            this.StatusPerInfluencerPersona.Clear();

            base.Start();

            string endPoint = string.Format(endPointPersonaList, userId);

            this.client.GetAsync(endPoint).ContinueWith(this.VerifyPersonae);
        }

        private async void VerifyPersonae(Task<HttpResponseMessage> callbackTask)
        {
            try
            {
                var response = callbackTask.Result;

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    // A 500 closes before the body is read.
                    this.Close(new Exception(), response.StatusCode);
                    return;
                }
                var responseText = await response.Content.ReadAsStringAsync();

                // Parsed for every status except 500, so a non-JSON error body closes through the
                // catch with Continue.
                var jsonResponse = JObject.Parse(responseText);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    foreach (var item in jsonResponse)
                    {
                        string key = item.Key;
                        // ToObject<int> throws on a non-numeric value, which closes the whole
                        // request through the catch and keeps the entries added so far.
                        int value = item.Value.ToObject<int>();
                        this.StatusPerInfluencerPersona.Add(key, value);
                    }

                    this.Close();
                }
                else
                {
                    // Non-200 replies close with their status and an empty exception; the parsed
                    // body is not used.
                    this.Close(new Exception(), response.StatusCode);
                }
            }
            catch (Exception e)
            {
                Diagnostics.LogException(e);
                this.Close(e, HttpStatusCode.Continue);
            }
        }
    }
}
