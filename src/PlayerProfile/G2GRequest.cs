/*
 * Abstract base for the account, droppable and persona service requests. It holds the shared
 * client id and the base URLs that subclasses build their endpoints from, and passes the dismissed
 * callback through to HttpRequest.
 */
using System;
using System.Net.Http;

namespace Cyrotor.Mercury.PlayerProfile
{
    public abstract class G2GRequest : HttpRequest
    {
        public static readonly string ClientId = "YOUR_CLIENT_ID";
        protected static readonly string EndPoint = "https://account.service.example/api";
        protected static readonly string DroppableEndPoint = "https://droppable.service.example";
        protected static readonly string PersonaEndPoint = "https://personas.service.example";

        public G2GRequest(Action<HttpRequest> dismissedAction)
            : base(dismissedAction)
        {

        }
    }
}
