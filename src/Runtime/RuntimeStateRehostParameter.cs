/*
 * Lobby parameter that can also carry a game save; the single-argument constructor leaves
 * GameSaveDescriptor null, so consumers must handle a rehost without a save.
 */
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Game;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateRehostParameter : RuntimeStateLobbyParameter {
        public readonly GameSaveDescriptor GameSaveDescriptor;

        public RuntimeStateRehostParameter(NetworkIdentifier identifier) : base(identifier) {
            GameSaveDescriptor = null;
        }

        public RuntimeStateRehostParameter(NetworkIdentifier identifier, GameSaveDescriptor gameSaveDescriptor) : base(identifier) {
            GameSaveDescriptor = gameSaveDescriptor;
        }
    }
}
