/*
 * Passes the requested LobbyType value unchanged to the next runtime state.
 */
using Cyrotor.Framework.Matchmaking;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateLobbyTypeParameter : RuntimeStateParameter {
        private readonly LobbyType lobbyType;

        public RuntimeStateLobbyTypeParameter(LobbyType lobbyType) {
            this.lobbyType = lobbyType;
        }

        public LobbyType LobbyType {
            get {
                return this.lobbyType;
            }
        }
    }
}
