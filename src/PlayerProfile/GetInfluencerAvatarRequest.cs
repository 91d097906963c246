/*
 * Fetches a user's avatar preset from the persona service and keeps the raw response body, as a
 * string, in InfluencerAvatarPreset. Start clears that field, formats the user id into the URL and
 * fires the GET. VerifyAvatar closes with success only on 200, and with the status for anything
 * else.
 */
using Cyrotor.Mercury;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetInfluencerAvatarRequest : G2GRequest
    {
        private static string endPointUserAvatar = "https://personas.service.example/users/{0}/avatars";

        public string InfluencerAvatarPreset;
        
        private HttpClient client;
        
        public GetInfluencerAvatarRequest(Action<HttpRequest> dismissedAction): base(dismissedAction)
        {

        }

        public void Start(HttpClient client, string  userId)
        {
            this.client = client;
            // Cleared before the request, so a failed call leaves an empty string rather than the
            // previous user's preset.
            this.InfluencerAvatarPreset = string.Empty;

            base.Start();

            // The id is inserted as given, so userId 7 gives a path ending in users/7/avatars.
            string endPoint = string.Format(endPointUserAvatar, userId);

            this.client.GetAsync(endPoint).ContinueWith(this.VerifyAvatar);
        }

        private async void VerifyAvatar(Task<HttpResponseMessage> callbackTask)
        {
            try
            {
                HttpResponseMessage msg = callbackTask.Result;

                if (msg.StatusCode != HttpStatusCode.OK)
                {
                    this.Close(new Exception(), msg.StatusCode);
                    return;
                }
                // The body is stored as it arrives, with no parsing.
                this.InfluencerAvatarPreset = await msg.Content.ReadAsStringAsync();
                this.Close();
            }
            catch (Exception e)
            {
                Diagnostics.LogException(e);
                // Failures with no usable status, such as a faulted GET, close with Continue.
                this.Close(e, HttpStatusCode.Continue);
            }
        }
    }
}
