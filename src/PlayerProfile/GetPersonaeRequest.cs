/*
 * Loads a user's persona library from the persona service and turns each entry into an
 * AvailablePersona added to UnlockedPersonae. Start creates or clears the list and fires the GET.
 * On 200, TaskEnded deserializes the JSON array and hands each entry to TryFillAvailablePersona.
 * That method sets the name, portrait and key, then unpacks the base64 profile through a static
 * stream shared by all instances. Entries whose profile fails to decode or unpack are skipped, and
 * the request still closes with success.
 */
using Cyrotor.IO;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class GetPersonaeRequest : G2GRequest
    {
        private static readonly string RequestEndPoint = $"{PersonaEndPoint}/user-profile";
        /// <summary>
        /// Static and shared by every instance; set in Start and cleared in Reset.
        /// </summary>
        public static bool IsPending = false;

        /// <summary>
        /// Reused across calls; Start empties it rather than replacing it.
        /// </summary>
        public ListOfStruct<Persona.AvailablePersona> UnlockedPersonae;

        /// <summary>
        /// Shared by every instance; each use resets it, writes the decoded bytes and rewinds
        /// before unpacking.
        /// </summary>
        private static BinaryMemoryStream workingReader = new BinaryMemoryStream();

        public GetPersonaeRequest(Action<HttpRequest> dismissedAction): base(dismissedAction)
        {

        }

        public void Start(HttpClient client, int idG2G)
        {
            base.Start();

            // For example, idG2G 42 gives a path ending in user-profile/42/library.
            string endPoint = $"{RequestEndPoint}/{idG2G}/library";

            if (this.UnlockedPersonae == null)
            {
                this.UnlockedPersonae = new ListOfStruct<Persona.AvailablePersona>();
            }
            else
            {
                this.UnlockedPersonae.Clear();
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
                        PersonaResponse personaResponse = jsonResponse[i].ToObject<PersonaResponse>();
                        // A fresh struct is made for each entry, so fields set for a skipped entry
                        // never reach the list.
                        Persona.AvailablePersona availablePersona = new Cyrotor.Mercury.Persona.AvailablePersona();
                        if (this.TryFillAvailablePersona(ref availablePersona, personaResponse.NameG2G, personaResponse.Portrait, personaResponse.PersonaSummary,personaResponse.IdG2G, personaResponse.PersonaTypeIndex))
                        {
                            // Only entries whose profile decoded and unpacked are added; an empty
                            // array closes with an empty list.
                            this.UnlockedPersonae.Add(ref availablePersona);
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

        private bool TryFillAvailablePersona(ref Persona.AvailablePersona availablePersona, string name, string portrait, string personaSummary, int g2gID, int typeIndex)
        {
            availablePersona.IsPreset = false; //store in library should not be preset
            availablePersona.Flags = Persona.PersonaPresetDefinition.PersonaFlags.None;
            availablePersona.Name = new StaticString(name);
            availablePersona.Portrait = portrait;

            // Player is the default domain; only type index 0 maps to Influencer, so 1, 2 or any
            // other value gives Player.
            Persona.PersonaSummary.PersonaDomain personaDomain = Persona.PersonaSummary.PersonaDomain.Player;

             if (typeIndex == 0)
             {
                personaDomain = Persona.PersonaSummary.PersonaDomain.Influencer;
             }

            // The key pairs the domain with the user's numeric id, so an influencer and a player
            // with the same id get different keys.
            availablePersona.PersonaSummary.Key = new Persona.PersonaSummary.PersonaUniqueKey() 
            {
                Domain = personaDomain,
                UniqueIdentifier = g2gID
            };

            try
            {
                // Malformed base64 throws, and so does a null summary; both land in the catch and
                // the entry is skipped.
                byte[] arrayOfBytes = System.Convert.FromBase64String(personaSummary);
                // The stream is reset, filled and rewound for each entry, so Unpack starts at this
                // entry's first decoded byte.
                workingReader.Reset();
                workingReader.Write(arrayOfBytes, 0, arrayOfBytes.Length);

                workingReader.Seek(0, SeekOrigin.Begin);
                availablePersona.PersonaSummary.Unpack(workingReader);

                // The name from the reply overwrites whatever name the unpacked profile carried,
                // because it is set after Unpack.
                availablePersona.PersonaSummary.PersonaContent.Name = name;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps one library entry; player_profile holds the base64 profile bytes.
        /// </summary>
        private struct PersonaResponse
        {
            [JsonProperty("id_g2g_user")]
            public int IdG2G;

            [JsonProperty("username_g2g_user")]
            public string NameG2G;

            [JsonProperty("persona_type")]
            public int PersonaTypeIndex;

            [JsonProperty("player_profile")]
            public string PersonaSummary;

            [JsonProperty("portrait")]
            public string Portrait;

            [JsonProperty("created_at")]
            public string CreatedAt;

            [JsonProperty("updated_at")]
            public string UpdatedAt;
        }
    }
}
