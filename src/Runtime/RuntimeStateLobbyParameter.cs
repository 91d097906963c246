/*
 * Identifies a lobby by network identifier; the bootstrapper posts it to RuntimeState_OutGame for
 * a command-line lobby connect, and RuntimeStateRehostParameter builds on it.
 */
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateLobbyParameter : RuntimeStateParameter {
        private readonly NetworkIdentifier identifier;

        public RuntimeStateLobbyParameter(NetworkIdentifier identifier) {
            this.identifier = identifier;
        }

        public NetworkIdentifier Identifier {
            get {
                return identifier;
            }
        }
    }
}
