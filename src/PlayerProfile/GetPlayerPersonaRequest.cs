/*
 * Downloads one user's profile from the persona service and unpacks it into DistantPlayerProfile.
 * On 200, TaskEnded decodes the base64 player_profile into the instance's reusable stream and
 * unpacks the persona summary. It then decodes the portrait into the same stream and converts
 * updated_at to ticks for LastModificationDate. Other statuses close with the status and the first
 * ErrorMessages entry, and any exception along the way closes with Continue.
 */
using Cyrotor.IO;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetPlayerPersonaRequest : G2GRequest
    {
        public static bool IsPending = false;

        private static readonly string RequestEndPoint = $"{G2GRequest.PersonaEndPoint}/user-profile/";

        /// <summary>
        /// Written in place by TaskEnded; it should be read once the request has closed.
        /// </summary>
        public PlayerProfileSummary DistantPlayerProfile;
        
        /// <summary>
        /// One stream per instance, created with 4096 and reset before every write.
        /// </summary>
        private BinaryMemoryStream binaryMemoryStream = new BinaryMemoryStream(4096);

        /// <summary>
        /// HH is the 24-hour clock, so 00:00 to 23:59 parse; a value that fails to parse leaves
        /// the date at -1.
        /// </summary>
        private static string dateFormat = "yyyy-MM-dd HH:mm:ss";
        public GetPlayerPersonaRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        public void Start(HttpClient client, int g2gID)
        {
            base.Start();

            string endPoint = RequestEndPoint + g2gID.ToString();

            client.GetAsync(endPoint).ContinueWith(TaskEnded);

            // IsPending is static, so it is shared with every other GetPlayerPersonaRequest.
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

                HttpResponseMessage response = callbackTask.Result;

                if (response.StatusCode == HttpStatusCode.InternalServerError)
                {
                    this.Close(new Exception(), response.StatusCode);
                    return;
                }

                string responseText = await response.Content.ReadAsStringAsync();

                // The body is parsed before the status is checked, so a non-JSON reply closes
                // through the outer catch whatever the status.
                JObject jsonresponse = JObject.Parse(responseText);

                if (response.StatusCode == HttpStatusCode.OK)
                {

                    // If player_profile is missing, GetValue returns null and ToString throws, so
                    // the request closes through the catch.
                    byte[] profileBytes = Convert.FromBase64String(jsonresponse.GetValue("player_profile").ToString());
                    this.binaryMemoryStream.Reset();
                    this.binaryMemoryStream.Write(profileBytes, 0, profileBytes.Length);

                    this.binaryMemoryStream.Seek(0, SeekOrigin.Begin);
                    this.DistantPlayerProfile.SharedData.PersonaSummary.Unpack(this.binaryMemoryStream);
                    
                    // A missing portrait throws in the same way, after the summary has already
                    // been unpacked into DistantPlayerProfile.
                    byte[] portraitBytes = Convert.FromBase64String(jsonresponse.GetValue("portrait").ToString());
                    this.binaryMemoryStream.Reset();
                    this.binaryMemoryStream.Write(portraitBytes, 0, portraitBytes.Length);

                    this.binaryMemoryStream.Seek(0, SeekOrigin.Begin);

                    string rawModificationDate = jsonresponse.GetValue("updated_at").ToString();
                    DateTime modificationDate;
                    // Set to -1 first, so a date that fails to parse leaves -1 rather than an
                    // earlier value.
                    this.DistantPlayerProfile.SharedData.LastModificationDate = -1;
                    
                    // Only an exact match parses; a T separator or fractional seconds make it
                    // fail.
                    if (DateTime.TryParseExact(rawModificationDate, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out modificationDate))
                    {
                        // Ticks count 100-nanosecond intervals from year 1; DateTimeStyles.None
                        // leaves the kind unspecified, so no time zone conversion takes place.
                        this.DistantPlayerProfile.SharedData.LastModificationDate = modificationDate.Ticks;
                    }

                    this.Close();
                }
                else
                {
                    this.Close(new Exception(jsonresponse.GetValue("ErrorMessages")?.First?.ToString()), response.StatusCode);
                    return;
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
