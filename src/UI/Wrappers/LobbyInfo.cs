/*
 * Caches matchmaking data for one lobby, identified by its network id. Bind sets the id and fills
 * every field through Refresh, which reads string values by key and converts them, falling back to
 * per-field defaults when a value is missing or can't be parsed. Equality, hashing and both
 * operators depend only on NetworkId, so two wrappers for the same lobby behave as equal in
 * collections.
 */
using System;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Game;

namespace Cyrotor.Mercury.UI.Wrappers
{
    public class LobbyInfo
    {
        public NetworkIdentifier NetworkId
        {
            get
            {
                return this.networkId;
            }
        }


        public string SessionName { get; private set; }

        public float SlotsCount { get; private set; }

        public string ApplicationVersion { get; private set; }

        public DigitalPlatform ExclusivePlatform { get; private set; }

        public GameStatus GameStatus { get; private set; }

        public int GameTurn { get; private set; }

        public int OccupiedSlotCount { get; private set; }

        public int Dlcs { get; private set; }

        public bool AllowSpectators { get; private set; }

        public UserCredentials LobbyOwnerCredentials
        {
            get
            {
                return this.lobbyOwnerCredentials;
            }
            private set
            {
                this.lobbyOwnerCredentials = value;
            }
        }

        public LobbyType LobbyType { get; private set; }


        public static bool operator ==(LobbyInfo lhs, LobbyInfo rhs)
        {
            // Two non-null wrappers compare by NetworkId; two nulls are equal, and a single null
            // is unequal.
            return (!ReferenceEquals(lhs, null) && !ReferenceEquals(rhs, null)) ? (lhs.NetworkId == rhs.NetworkId) : (ReferenceEquals(lhs, null) && ReferenceEquals(rhs, null));
        }


        public static bool operator !=(LobbyInfo lhs, LobbyInfo rhs)
        {
            return (!ReferenceEquals(lhs, null) && !ReferenceEquals(rhs, null)) ? (lhs.NetworkId != rhs.NetworkId) : (ReferenceEquals(lhs, null) != ReferenceEquals(rhs, null));
        }


        public void Bind(NetworkIdentifier networkId, IMatchmakingService matchmakingService = null)
        {
            this.networkId = networkId;
            this.Refresh(matchmakingService);
        }


        public void Unbind()
        {
            // Only the id is reset and the cached fields keep their last values. Refresh does
            // nothing while the id is Zero, and any two unbound wrappers compare equal.
            this.networkId = NetworkIdentifier.Zero;
        }


        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                LobbyInfo lobbyInfo = obj as LobbyInfo;
                if (lobbyInfo != null)
                {
                    return this.NetworkId == lobbyInfo.NetworkId;
                }
            }
            return false;
        }


        public override int GetHashCode()
        {
            return this.NetworkId.GetHashCode();
        }


        public override string ToString()
        {
            return this.NetworkId.ToString() + " (" + this.SessionName + ")";
        }


        public void Refresh(IMatchmakingService matchmakingService)
        {
            if (this.NetworkId != NetworkIdentifier.Zero)
            {
                // The session name is read raw rather than through GetLobbyData, so it takes
                // whatever the service returns, with no default.
                this.SessionName = matchmakingService.GetLobbyData(this.NetworkId, "sn");
                // The int result widens into the float SlotsCount; a missing slot count gives 0.
                this.SlotsCount = this.GetLobbyData<int>(matchmakingService, "GameOption_SlotCount", 0);
                this.ApplicationVersion = this.GetLobbyData<string>(matchmakingService, "ver", null);
                this.GameStatus = this.GetLobbyData<GameStatus>(matchmakingService, "gs", Game.GameStatus.Staging);
                this.ExclusivePlatform = this.GetLobbyData<DigitalPlatform>(matchmakingService, "ep", (DigitalPlatform)0);
                // A missing or unparsable turn yields -1.
                this.GameTurn = this.GetLobbyData<int>(matchmakingService, "gt", -1);
                this.OccupiedSlotCount = this.GetLobbyData<int>(matchmakingService, "osc", 0);
                this.Dlcs = this.GetLobbyData<int>(matchmakingService, "dlcs", 0);
                this.AllowSpectators = this.GetLobbyData<bool>(matchmakingService, "AllowSpectator", false);
                this.LobbyType = this.GetLobbyData<LobbyType>(matchmakingService, "lt", (LobbyType)0);
                string lobbyData = this.GetLobbyData<string>(matchmakingService, "loc", null);
                UserCredentials lobbyOwnerCredentials = default(UserCredentials);
                // Owner credentials come from the "loc" string. An empty value or a failed
                // TryParse sets them to Undefined instead of keeping the previous owner.
                if (!string.IsNullOrEmpty(lobbyData) && UserCredentials.TryParse(lobbyData, ref lobbyOwnerCredentials))
                {
                    this.LobbyOwnerCredentials = lobbyOwnerCredentials;
                    return;
                }
                this.LobbyOwnerCredentials = UserCredentials.Undefined;
            }
        }


        private T GetLobbyData<T>(IMatchmakingService matchmakingService, string key, T defaultValue = default(T))
        {
            // Everything runs inside the try, so any exception from the service or the conversion
            // is swallowed and the caller's default is returned.
            try
            {
                Type valueType = typeof(T);
                string lobbyData = matchmakingService.GetLobbyData(this.NetworkId, key);
                // Enums go through Enum.Parse and all other types through Convert.ChangeType. For
                // example, "gs" holding an unknown name throws, and the catch returns Staging.
                if (valueType.IsEnum)
                {
                    return (T)((object)Enum.Parse(valueType, lobbyData));
                }
                return (T)((object)Convert.ChangeType(lobbyData, valueType));
            }
            catch
            {
                return defaultValue;
            }
        }


        private NetworkIdentifier networkId = NetworkIdentifier.Zero;


        private UserCredentials lobbyOwnerCredentials = UserCredentials.Undefined;
    }
}
