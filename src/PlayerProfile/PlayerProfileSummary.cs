/*
 * Holds a player profile summary split into local, shared and server-provided parts, plus further
 * nested summary structs. The server and statistics parts are filled field by field from a
 * BinaryMemoryStream in a fixed read order. The shared, server and statistics parts each copy
 * their fields into a caller's struct passed by ref, and the shared copy hands its avatar and
 * persona parts to their own CopyTo methods.
 */
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.IO;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Session;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyrotor.Mercury.PlayerProfile
{
    public struct PlayerProfileSummary
    {
        public LocalSummary LocalData;

        public SharedSummary SharedData;

        public ServerSummary ServerBasedData;

        public struct SharedSummary
        {
            public long LastModificationDate;

            public AvatarSummary AvatarSummary;

            public PersonaSummary PersonaSummary;

            /// <summary>
            /// Updates the target in place through ref; the avatar and persona parts are copied by
            /// their own CopyTo methods, not by plain assignment.
            /// </summary>
            public void CopyTo(ref SharedSummary other)
            {
                other.LastModificationDate = this.LastModificationDate;
                this.AvatarSummary.CopyTo(ref other.AvatarSummary);
                this.PersonaSummary.CopyTo(ref other.PersonaSummary);
            }
        }

        public struct ServerSummary
        {
            public byte NumberOfArchetypePoints;

            public byte NumberOfBiasPoints;

            public byte NumberOfStrengthPoints;

            /// <summary>
            /// Reads three single-byte counts in order, then a UInt16 whose value is dropped; that
            /// read still moves the reader past those bytes, ready for whatever follows.
            /// </summary>
            public void Unpack(BinaryMemoryStream reader)
            {
                this.NumberOfArchetypePoints = reader.ReadByte();
                this.NumberOfBiasPoints = reader.ReadByte();
                this.NumberOfStrengthPoints = reader.ReadByte();
                reader.ReadUInt16();
            }

            public void CopyTo(ref ServerSummary other)
            {
                other.NumberOfArchetypePoints = this.NumberOfArchetypePoints;
                other.NumberOfBiasPoints = this.NumberOfBiasPoints;
                other.NumberOfStrengthPoints = this.NumberOfStrengthPoints;
            }
        }

        public struct StatisticsSummary
        {
            public short NumberOfVictories;

            public byte AchievementCompleted;

            public short BestFameScore;

            public byte FavoriteFactionByteKey;

            /// <summary>
            /// Reads in a fixed layout: a leading byte that is dropped, then NumberOfVictories
            /// (Int16), AchievementCompleted (byte), BestFameScore (Int16) and
            /// FavoriteFactionByteKey (byte).
            /// </summary>
            public void Unpack(BinaryMemoryStream reader)
            {
                reader.ReadByte();
                this.NumberOfVictories = reader.ReadInt16();
                this.AchievementCompleted = reader.ReadByte();
                this.BestFameScore = reader.ReadInt16();
                this.FavoriteFactionByteKey = reader.ReadByte();
            }

            public void CopyTo(ref StatisticsSummary other)
            {
                other.NumberOfVictories = this.NumberOfVictories;
                other.AchievementCompleted = this.AchievementCompleted;
                other.BestFameScore = this.BestFameScore;
                other.FavoriteFactionByteKey = this.FavoriteFactionByteKey;
            }
        }

        public struct LastSlotSummary
        {
            public int SlotIndex;

            public PersonaSummary.PersonaUniqueKey LastPersonaKey;
        }

        /// <summary>
        /// Copying a LocalSummary copies its array fields as references, so both copies share the
        /// same LocalPersonaeId and LastSlotSummaries arrays.
        /// </summary>
        public struct LocalSummary
        {
            public string Token;

            public string UserId;

            public AvatarId LocalAvatarId;

            public PersonaId[] LocalPersonaeId;

            public LastSlotSummary[] LastSlotSummaries;
        }
    }
}
