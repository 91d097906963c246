/*
 * Logs a user in against the account service through a chain of HTTP continuations, either by
 * username and password or by an existing token. The username path posts the identifier, then
 * VerifyPassword posts the password to that user's log-in route, and SaveToken stores the
 * resulting token. The token path checks the token with VerifyToken and, when the reported expiry
 * is negative, refreshes it through SaveToken. Each step closes the request itself: faults, 500s
 * and non-JSON bodies set ConnexionFailures to ServiceUnavailable, and other non-200 replies set
 * it to UsernameOrPasswordUnknown. The static IsPending flag is set by either Start and cleared by
 * Reset.
 */
using Cyrotor.Mercury.Analytics;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cyrotor.Mercury;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class ConnectRequest : G2GRequest
    {
        /// <summary>
        /// Static, so it is shared by every ConnectRequest instance; any Start sets it and any
        /// Reset clears it for all of them.
        /// </summary>
        public static bool IsPending;

        private static readonly string EndPointConnectUsername = $"{EndPoint}/log/identify";

        /// <summary>
        /// Assigned in this class only on failure paths, so after a success it keeps whatever value
        /// it held before.
        /// </summary>
        public ConnexionFailureFlags ConnexionFailures;

        /// <summary>
        /// On the token path this first holds the token passed in; after a refresh or a password
        /// log-in it holds the string form of the response's Created field.
        /// </summary>
        public string Token;
        public string UserId;

        private HttpClient client;

        /// <summary>
        /// Kept between the identify POST and VerifyPassword, because the password is sent only in
        /// the second request.
        /// </summary>
        private string password;

        /// <summary>
        /// Reused for both POST bodies and cleared before each build, so each BuildContent has to
        /// run before the next Clear.
        /// </summary>
        private PrismContentBuilder contentBuilder = new PrismContentBuilder(4096);

        public ConnectRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }

        public void Start(HttpClient client, string username, string password)
        {
            base.Start();

            this.client = client;
            this.password = password;

            this.contentBuilder.Clear();
            this.contentBuilder.Add("UsernameOrEmail", username);

            this.contentBuilder.Add("ClientId", ClientId);

            HttpContent content = this.contentBuilder.BuildContent();
            
            // Only the username or email and the client id go out first; the password waits until
            // the server has returned the user id.
            client.PostAsync(EndPointConnectUsername, content).ContinueWith(VerifyPassword);

            IsPending = true;
        }

        public void Start(HttpClient client, string token)
        {
            base.Start();

            this.Token = token;

            this.client = client;

            // On this path the token travels in the query string of a GET, and no body is sent.
            string endPoint = $"{EndPoint}/token/verify?client_id={ClientId}&access_token={token}";


            this.client.GetAsync(endPoint).ContinueWith(VerifyToken);

            IsPending = true;
        }

        protected override void Reset()
        {
            base.Reset();

            // Password and token are blanked to empty strings rather than nulled, so a later
            // reader sees an empty string instead of the previous session's values.
            this.password = string.Empty;
            this.client = null;

            this.Token = string.Empty;

            IsPending = false;
        }

        private async void VerifyPassword(Task<HttpResponseMessage> callbackTask)
        {
            // A faulted task carries no response, so 500 is passed as the status when closing.
            if (callbackTask.IsFaulted)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), HttpStatusCode.InternalServerError);
                return;
            }

            var response = callbackTask.Result;

            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), response.StatusCode);
                return;
            }

            string stringResponse = await response.Content.ReadAsStringAsync();

            // The body is parsed before the status check; a non-JSON body closes the request as
            // a service failure.
            if (!this.TryParseResponse(stringResponse, response.StatusCode, out JObject jsonResponse))
            {
                return;
            }


            // access token
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The server's Id_User value becomes part of the log-in route, so the second POST
                // cannot be built before this reply arrives.
                this.UserId = jsonResponse.GetValue("Id_User").ToString();

                this.contentBuilder.Clear();
                this.contentBuilder.Add("Password", this.password);

                this.contentBuilder.Add("ClientId", ClientId);

                HttpContent connectContent = this.contentBuilder.BuildContent();

                string enpoint = $"{EndPoint}/log/user/{UserId}/log-in ";

                // SaveToken is async void, so awaiting this ContinueWith only waits until
                // SaveToken reaches its first incomplete await; the request is closed from inside
                // SaveToken.
                await client.PostAsync(enpoint, connectContent).ContinueWith(this.SaveToken);
            }
            else
            {
                // On the identify step, any status other than 200 and 500 is reported as unknown
                // credentials, with the first ErrorMessages entry as the exception message.
                this.ConnexionFailures = ConnexionFailureFlags.UsernameOrPasswordUnknown;
                this.Close(new Exception(jsonResponse.GetValue("ErrorMessages")?.First?.ToString()), response.StatusCode);
            }
        }

        private async void VerifyToken(Task<HttpResponseMessage> callbackTask)
        {
            if (callbackTask.IsFaulted)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), HttpStatusCode.InternalServerError);
                return;
            }

            var response = callbackTask.Result;

            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), response.StatusCode);
                return;
            }

            string stringResponse = await response.Content.ReadAsStringAsync();

            if (!this.TryParseResponse(stringResponse, response.StatusCode, out JObject jsonResponse))
            {
                return;
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                this.UserId = jsonResponse.GetValue("Id_User").ToString();

                // A negative ExpiresIn sends the token to refresh, while zero or more closes as
                // success with the existing Token; for example -5 takes the refresh path and 3600
                // closes at once.
                int expiresIn = jsonResponse.GetValue("ExpiresIn").ToObject<int>();

                if (expiresIn < 0)
                {
                    var refreshToken = jsonResponse.GetValue("RefreshToken").ToString();

                    // The refresh sends the current token together with the refresh token from
                    // this reply; the answer is handled by SaveToken, just as after a password
                    // log-in.
                    string endPoint = $"{EndPoint}/token/refresh?client_id={ClientId}&access_token={this.Token}&refresh_token={refreshToken}";

                    await client.GetAsync(endPoint).ContinueWith(this.SaveToken);
                }
                else
                {
                    this.Close();
                }

            }
            else
            {
                // A non-200, non-500 reply during token verification is also reported as unknown
                // credentials.
                this.ConnexionFailures = ConnexionFailureFlags.UsernameOrPasswordUnknown;
                this.Close(new Exception(jsonResponse.GetValue("ErrorMessages")?.First?.ToString()), response.StatusCode);
            }

        }

        /// <summary>
        /// A non-JSON body closes the request as a service failure and gives false.
        /// </summary>
        private bool TryParseResponse(string stringResponse, HttpStatusCode statusCode, out JObject jsonResponse)
        {
            try
            {
                jsonResponse = JObject.Parse(stringResponse);
                return true;
            }
            catch (JsonReaderException exception)
            {
                jsonResponse = null;
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(exception, statusCode);
                return false;
            }
        }

        private async void SaveToken(Task<HttpResponseMessage> callbackTask)
        {
            if (callbackTask.IsFaulted)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), HttpStatusCode.InternalServerError);
                return;
            }

            var response = callbackTask.Result;

            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                this.ConnexionFailures = ConnexionFailureFlags.ServiceUnavailable;
                this.Close(new Exception(), response.StatusCode);
                return;
            }
            string stringResponse = await response.Content.ReadAsStringAsync();

            if (!this.TryParseResponse(stringResponse, response.StatusCode, out JObject jsonResponse))
            {
                return;
            }

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Token is assigned before Close, so it is already in place when the request
                // closes.
                this.Token = jsonResponse.GetValue("Created").ToString();
                this.Close();
            }
            else
            {
                // Any status other than 200 and 500 from the log-in or refresh call is reported as
                // unknown credentials.
                this.ConnexionFailures = ConnexionFailureFlags.UsernameOrPasswordUnknown;

                this.Close(new Exception(jsonResponse.GetValue("ErrorMessages")?.First?.ToString()), response.StatusCode);
            }
        }
    }
}
