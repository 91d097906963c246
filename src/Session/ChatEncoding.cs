/*
 * Converts session messages to chat strings and back. Each nested static class owns one protocol
 * name, an Encode that passes that name and an ordered list of values to the framework
 * ChatEncoding.Encode, and a TryDecode that reads an argument array back into typed out values.
 * Decoders give their out values defaults, check the argument count, then parse each position in
 * order and stop at the first failure. A failure returns whatever the matching framework Invalid*
 * helper returns, given the protocol, the arguments, the position and, for type errors, the
 * current value. Avatar and persona summaries and avatar fragments go through ChatEncodingHelper.
 */
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.Persona;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Application = Cyrotor.Framework.Application;
using Debug = System.Diagnostics.Debug;
using Environment = System.Environment;
using FrameworkChatEncoding = Cyrotor.Framework.Session.ChatEncoding;

namespace Cyrotor.Mercury.Session
{
    public static class ChatEncoding
    {
        /// <summary>
        /// Names each position of the slot message. Index through BannerOrnament take the values 0
        /// to 14, matching the argument indexes that SessionSlot.TryDecode reports, and Count is
        /// 15, the expected argument total.
        /// </summary>
        private enum SessionSlotInfo
        {
            Index,
            Revision,
            SlotIdentifier,
            IsLocked,
            IsAlive,
            IsReady,
            FactionName,
            ColorIndex,
            UserName,
            AvatarFragments,
            GameDifficulty,
            PersonaContent,
            DownloadableContents,
            EmpireSymbol,
            BannerOrnament,
            Count
        }

        public static class Avatar
        {
            internal const string ProtocolName = "avatar";

            /// <summary>
            /// Sends the avatar summary as a single text argument produced by ChatEncodingHelper
            /// from the caller's value passed by ref.
            /// </summary>
            public static string Encode(ref AvatarSummary avatarSummary)
            {
                return FrameworkChatEncoding.Encode(Avatar.ProtocolName, new object[] {
                    ChatEncodingHelper.Encode(ref avatarSummary)
                });
            }
            /// <summary>
            /// With exactly one argument, the helper decodes it, and the || calls
            /// InvalidArgumentType only when that decode fails, passing whatever the helper left in
            /// avatarSummary. For any other count the default summary is set inside the branch,
            /// because an out value must be assigned before returning.
            /// </summary>
            public static bool TryDecode(string[] arguments, out AvatarSummary avatarSummary)
            {
                if (arguments.Length != 1)
                {
                    avatarSummary = default(AvatarSummary);
                    return FrameworkChatEncoding.InvalidNumberOfArguments(Avatar.ProtocolName, arguments, 1);
                }

                return ChatEncodingHelper.TryDecode(arguments[0], out avatarSummary) || FrameworkChatEncoding.InvalidArgumentType(Avatar.ProtocolName, arguments, 0, avatarSummary);
            }
        }

        public static class DesyncResolution
        {
            internal const string ProtocolName = "desync-resolution";
            /// <summary>
            /// Null (0) is the value TryDecode leaves when no valid resolution was read.
            /// </summary>
            public enum Resolution
            {
                Null,
                Continue,
                Resync
            }
            /// <summary>
            /// The enum value is passed as is, and TryDecode reads it back at position 0.
            /// </summary>
            public static string Encode(DesyncResolution.Resolution resolution)
            {
                return FrameworkChatEncoding.Encode(DesyncResolution.ProtocolName, new object[] { resolution });
            }
            public static bool TryDecode(string[] arguments, out DesyncResolution.Resolution resolution)
            {
                // Preset so that a wrong argument count still returns with a defined resolution.
                resolution = DesyncResolution.Resolution.Null;
                if (arguments.Length != 1)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(DesyncResolution.ProtocolName, arguments, 1);
                }

                // Enum.TryParse is case-sensitive here and also accepts numeric text, so both
                // "Resync" and "2" give Resync. On failure it sets resolution to its default,
                // Null, before InvalidArgumentType receives it.
                return Enum.TryParse<DesyncResolution.Resolution>(arguments[0], out resolution) || FrameworkChatEncoding.InvalidArgumentType(DesyncResolution.ProtocolName, arguments, 0, resolution);
            }
        }

        public static class Login
        {
            internal const string ProtocolName = "login";

            /// <summary>
            /// Builds the six login values in the order TryDecode reads them: user name, version as
            /// a long, cross-compatibility version, content bit mask, runtime hash key and
            /// crossplay flag.
            /// </summary>
            public static string Encode()
            {
                // Keeps only contents whose Accessibility has every bit of the Available flag set;
                // other flags may be set alongside it.
                List<DownloadableContent> availableContents = Services.GetService<IDownloadableContentService>().Where(
                    (DownloadableContent d) =>
                    {
                        return (d.Accessibility & DownloadableContentAccessibility.Available) == DownloadableContentAccessibility.Available;
                    }).ToList<DownloadableContent>();
                // The lambda below captures this local, so ForEach accumulates into it.
                int downloadableContents = 0;

                availableContents.ForEach(
                    delegate(DownloadableContent d)
                    {
                        // Each available content sets bit Number of the mask. Contents numbered 0
                        // and 3 give 1 | 8 = 9, and no available content leaves the mask at 0.
                        downloadableContents |= 1 << d.Number;
                    });

                // Looked up only for Runtime.HashKey, which is sent at position 4.
                IRuntimeService service = Services.GetService<IRuntimeService>();
                // Fixed at true, so every login built here advertises crossplay.
                bool canCrossplay = true;

                return FrameworkChatEncoding.Encode(Login.ProtocolName, new object[] {
                    Application.UserName,
                    Application.Version.ToLong(),
                    Application.MultiplayerCrossCompatibilityVersion,
                    downloadableContents,
                    service.Runtime.HashKey,
                    canCrossplay
                });
            }
            /// <summary>
            /// Every out value gets a null, zero or false default first, so a failing call still
            /// leaves them defined. Unlike the other decoders, it treats a null array as a wrong
            /// argument count instead of reading its Length.
            /// </summary>
            public static bool TryDecode(string[] arguments, out string username, out long version, out string multiplayerCrossCompatibilityVersion, out int downloadableContents, out string runtimeHash, out bool canCrossplay)
            {
                username = (multiplayerCrossCompatibilityVersion = (runtimeHash = null));
                version = 0L;
                downloadableContents = 0;
                canCrossplay = false;
                // Positions are checked in order and the first bad one ends the call. Values
                // parsed before it stay in their out parameters, so a rejected version still
                // leaves username set.
                if (arguments != null && arguments.Length == 6)
                {
                    username = arguments[0];
                    // Null or empty names are rejected, but whitespace-only text passes this
                    // check.
                    if (string.IsNullOrEmpty(username))
                    {
                        return FrameworkChatEncoding.InvalidNullOrEmptyString(Login.ProtocolName, arguments, 0);
                    }

                    // long.TryParse resets version to 0 when the text is not a whole number in
                    // range, and that 0 is the value InvalidArgumentType receives.
                    if (!long.TryParse(arguments[1], out version))
                    {
                        return FrameworkChatEncoding.InvalidArgumentType(Login.ProtocolName, arguments, 1, version);
                    }

                    multiplayerCrossCompatibilityVersion = arguments[2];
                    if (string.IsNullOrEmpty(multiplayerCrossCompatibilityVersion))
                    {
                        return FrameworkChatEncoding.InvalidNullOrEmptyString(Login.ProtocolName, arguments, 2);
                    }

                    // The mask comes back as a plain int, using the same bit layout that Encode
                    // builds: bit n set means content number n.
                    if (!int.TryParse(arguments[3], out downloadableContents))
                    {
                        return FrameworkChatEncoding.InvalidArgumentType(Login.ProtocolName, arguments, 3, downloadableContents);
                    }

                    // The runtime hash is only checked for being non-empty here; no comparison
                    // happens in this method.
                    runtimeHash = arguments[4];
                    if (string.IsNullOrEmpty(runtimeHash))
                    {
                        return FrameworkChatEncoding.InvalidNullOrEmptyString(Login.ProtocolName, arguments, 4);
                    }

                    // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
                    // white space allowed.
                    return bool.TryParse(arguments[5], out canCrossplay) || FrameworkChatEncoding.InvalidArgumentType(Login.ProtocolName, arguments, 5, canCrossplay);
                }

                return FrameworkChatEncoding.InvalidNumberOfArguments(Login.ProtocolName, arguments, 6);
            }
        }

        public static class QueryAssign
        {
            internal const string ProtocolName = "query-assign";
            /// <summary>
            /// The slot index is the only argument, at position 0.
            /// </summary>
            public static string Encode(int slotIndex)
            {
                return FrameworkChatEncoding.Encode(QueryAssign.ProtocolName, new object[] { slotIndex });
            }
            public static bool TryDecode(string[] arguments, out int slotIndex)
            {
                // -1 is the slot index returned on a wrong argument count. A failed int parse
                // overwrites it with 0 before InvalidArgumentType sees it.
                slotIndex = -1;

                if (arguments.Length != 1)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryAssign.ProtocolName, arguments, 1);
                }

                return int.TryParse(arguments[0], out slotIndex) || FrameworkChatEncoding.InvalidArgumentType(QueryAssign.ProtocolName, arguments, 0, slotIndex);
            }
        }

        public static class QueryBannerOrnament
        {
            internal const string ProtocolName = "query-banner-ornament";
            /// <summary>
            /// The slot index goes at position 0 and the ornament name at position 1, the order
            /// TryDecode expects.
            /// </summary>
            public static string Encode(int slotIndex, string bannerOrnamentName)
            {
                return FrameworkChatEncoding.Encode(QueryBannerOrnament.ProtocolName, new object[] {
                    slotIndex,
                    bannerOrnamentName
                });
            }
            /// <summary>
            /// Expects a slot index and then a non-empty ornament name. The name is stored in the
            /// out value before the emptiness test, so a rejected name comes back exactly as
            /// received rather than as the preset null.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string bannerOrnamentName)
            {
                slotIndex = -1;
                bannerOrnamentName = null;

                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryBannerOrnament.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryBannerOrnament.ProtocolName, arguments, 0, slotIndex);
                }

                bannerOrnamentName = arguments[1];
                return !string.IsNullOrEmpty(bannerOrnamentName) || FrameworkChatEncoding.InvalidNullOrEmptyString(QueryBannerOrnament.ProtocolName, arguments, 1);
            }
        }

        public static class QueryBecomeSpectator
        {
            internal const string ProtocolName = "query-become-spectator";

            /// <summary>
            /// The identifier travels as its ToString text, which TryDecode hands back to
            /// NetworkIdentifier.TryParse.
            /// </summary>
            public static string Encode(NetworkIdentifier networkIdentifier)
            {
                return FrameworkChatEncoding.Encode(QueryBecomeSpectator.ProtocolName, new object[] { networkIdentifier.ToString() });
            }

            public static bool TryDecode(string[] arguments, out NetworkIdentifier networkIdentifier)
            {
                // Starts from NetworkIdentifier.Zero, which is what a wrong argument count
                // returns. TryParse then writes through ref into this same variable.
                networkIdentifier = NetworkIdentifier.Zero;
                if (arguments.Length != 1)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryBecomeSpectator.ProtocolName, arguments, 1);
                }

                return NetworkIdentifier.TryParse(arguments[0], ref networkIdentifier) || FrameworkChatEncoding.InvalidArgumentType(QueryBecomeSpectator.ProtocolName, arguments, 0, networkIdentifier);
            }
        }

        public static class QueryColor
        {
            internal const string ProtocolName = "query-color";

            /// <summary>
            /// Two integers, slot index first and color index second.
            /// </summary>
            public static string Encode(int slotIndex, int colorIndex)
            {
                return FrameworkChatEncoding.Encode(QueryColor.ProtocolName, new object[] {
                    slotIndex,
                    colorIndex
                });
            }
            public static bool TryDecode(string[] arguments, out int slotIndex, out int colorIndex)
            {
                // Both indices start at -1 through one chained assignment.
                colorIndex = (slotIndex = -1);
            
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryColor.ProtocolName, arguments, 2);
                }

                // When the slot index parses but the color text does not, slotIndex keeps its
                // parsed value while colorIndex becomes 0 from the failed TryParse.
                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryColor.ProtocolName, arguments, 0, slotIndex);
                }

                return int.TryParse(arguments[1], out colorIndex) || FrameworkChatEncoding.InvalidArgumentType(QueryColor.ProtocolName, arguments, 1, colorIndex);
            }
        }

        public static class QueryColorResponse
        {
            internal const string ProtocolName = "query-color-response";

            /// <summary>
            /// The response flag goes at position 2, after the slot and color indices.
            /// </summary>
            public static string Encode(int slotIndex, int colorIndex, bool response)
            {
                return FrameworkChatEncoding.Encode(QueryColorResponse.ProtocolName, new object[] {
                    slotIndex,
                    colorIndex,
                    response
                });
            }
            /// <summary>
            /// Three arguments in a fixed order: slot index, color index and a true/false response.
            /// Each is parsed only after the previous one succeeded.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out int colorIndex, out bool response)
            {
                colorIndex = (slotIndex = -1);
                response = false;
                if (arguments.Length != 3)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryColorResponse.ProtocolName, arguments, 3);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryColorResponse.ProtocolName, arguments, 0, slotIndex);
                }

                if (!int.TryParse(arguments[1], out colorIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryColorResponse.ProtocolName, arguments, 1, colorIndex);
                }

                return bool.TryParse(arguments[2], out response) || FrameworkChatEncoding.InvalidArgumentType(QueryColorResponse.ProtocolName, arguments, 2, response);
            }
        }

        public static class QueryEmpireSymbol
        {
            internal const string ProtocolName = "query-empire-symbol";
            /// <summary>
            /// The symbol is sent by name, after the slot index.
            /// </summary>
            public static string Encode(int slotIndex, string empireSymbolName)
            {
                return FrameworkChatEncoding.Encode(QueryEmpireSymbol.ProtocolName, new object[] {
                    slotIndex,
                    empireSymbolName
                });
            }
            /// <summary>
            /// Same shape as the banner ornament query: slot index, then a non-empty name that is
            /// stored before its emptiness check.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string empireSymbolName)
            {
                slotIndex = -1;
                empireSymbolName = null;
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryEmpireSymbol.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryEmpireSymbol.ProtocolName, arguments, 0, slotIndex);
                }

                empireSymbolName = arguments[1];
                return !string.IsNullOrEmpty(empireSymbolName) || FrameworkChatEncoding.InvalidNullOrEmptyString(QueryEmpireSymbol.ProtocolName, arguments, 1);
            }
        }

        public static class QueryEmpireSymbolResponse
        {
            internal const string ProtocolName = "query-empire-symbol-response";
            /// <summary>
            /// Name at position 1 and response flag at position 2, after the slot index.
            /// </summary>
            public static string Encode(int slotIndex, string empireSymbolName, bool response)
            {
                return FrameworkChatEncoding.Encode(QueryEmpireSymbolResponse.ProtocolName, new object[] {
                    slotIndex,
                    empireSymbolName,
                    response
                });
            }
            /// <summary>
            /// The symbol name must be non-empty before the response flag is looked at. An empty
            /// name returns through InvalidNullOrEmptyString with response still false.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string empireSymbolName, out bool response)
            {
                slotIndex = -1;
                empireSymbolName = null;
                response = false;
                if (arguments.Length != 3)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryEmpireSymbolResponse.ProtocolName, arguments, 3);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryEmpireSymbolResponse.ProtocolName, arguments, 0, slotIndex);
                }

                empireSymbolName = arguments[1];
                if (string.IsNullOrEmpty(empireSymbolName))
                {
                    return FrameworkChatEncoding.InvalidNullOrEmptyString(QueryEmpireSymbolResponse.ProtocolName, arguments, 1);
                }

                return bool.TryParse(arguments[2], out response) || FrameworkChatEncoding.InvalidArgumentType(QueryEmpireSymbolResponse.ProtocolName, arguments, 2, response);
            }
        }

        public static class QueryFaction
        {
            internal const string ProtocolName = "query-faction";
            /// <summary>
            /// Faction is sent by name at position 1.
            /// </summary>
            public static string Encode(int slotIndex, string factionName)
            {
                return FrameworkChatEncoding.Encode(QueryFaction.ProtocolName, new object[] {
                    slotIndex,
                    factionName
                });
            }
            /// <summary>
            /// A faction name that is empty or null is rejected at position 1 after a valid slot
            /// index.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string factionName)
            {
                slotIndex = -1;
                factionName = null;
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryFaction.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryFaction.ProtocolName, arguments, 0, slotIndex);
                }

                factionName = arguments[1];
                return !string.IsNullOrEmpty(factionName) || FrameworkChatEncoding.InvalidNullOrEmptyString(QueryFaction.ProtocolName, arguments, 1);
            }
        }

        public static class QueryFactionResponse
        {
            internal const string ProtocolName = "query-faction-response";
            /// <summary>
            /// The same layout as the empire symbol response: slot index, name, then response flag.
            /// </summary>
            public static string Encode(int slotIndex, string factionName, bool response)
            {
                return FrameworkChatEncoding.Encode(QueryFactionResponse.ProtocolName, new object[] {
                    slotIndex,
                    factionName,
                    response
                });
            }
            /// <summary>
            /// Stops at the first bad position, in the order slot index, non-empty faction name,
            /// then the boolean response.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string factionName, out bool response)
            {
                slotIndex = -1;
                factionName = null;
                response = false;

                if (arguments.Length != 3)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryFactionResponse.ProtocolName, arguments, 3);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryFactionResponse.ProtocolName, arguments, 0, slotIndex);
                }

                factionName = arguments[1];
                if (string.IsNullOrEmpty(factionName))
                {
                    return FrameworkChatEncoding.InvalidNullOrEmptyString(QueryFactionResponse.ProtocolName, arguments, 1);
                }

                return bool.TryParse(arguments[2], out response) || FrameworkChatEncoding.InvalidArgumentType(QueryFactionResponse.ProtocolName, arguments, 2, response);
            }
        }

        public static class QueryGameDifficulty
        {
            internal const string ProtocolName = "query-game-difficulty";
            /// <summary>
            /// The difficulty travels as plain text at position 1.
            /// </summary>
            public static string Encode(int slotIndex, string gameDifficulty)
            {
                return FrameworkChatEncoding.Encode(QueryGameDifficulty.ProtocolName, new object[] {
                    slotIndex,
                    gameDifficulty
                });
            }
            /// <summary>
            /// Only checks that the difficulty text is non-empty and returns it as a string,
            /// without mapping it to any difficulty value.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out string gameDifficultyName)
            {
                slotIndex = -1;
                gameDifficultyName = null;
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryGameDifficulty.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryGameDifficulty.ProtocolName, arguments, 0, slotIndex);
                }

                gameDifficultyName = arguments[1];
                return !string.IsNullOrEmpty(gameDifficultyName) || FrameworkChatEncoding.InvalidNullOrEmptyString(QueryGameDifficulty.ProtocolName, arguments, 1);
            }
        }

        public static class QueryLock
        {
            internal const string ProtocolName = "query-lock";

            /// <summary>
            /// Slot index first, lock state second.
            /// </summary>
            public static string Encode(int slotIndex, bool locked)
            {
                return FrameworkChatEncoding.Encode(QueryLock.ProtocolName, new object[] { slotIndex, locked });
            }
            /// <summary>
            /// locked stays false on a wrong count. A failed bool parse also leaves it false,
            /// because bool.TryParse sets its result to false on failure.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out bool locked)
            {
                slotIndex = -1;
                locked = false;
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryLock.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryLock.ProtocolName, arguments, 0, slotIndex);
                }

                return bool.TryParse(arguments[1], out locked) || FrameworkChatEncoding.InvalidArgumentType(QueryLock.ProtocolName, arguments, 1, locked);
            }
        }

        public static class QueryPersona
        {
            internal const string ProtocolName = "query-persona";
            /// <summary>
            /// The persona summary, passed by ref, becomes one text argument through
            /// ChatEncodingHelper and is placed after the slot index.
            /// </summary>
            public static string Encode(int slotIndex, ref PersonaSummary personaSummary)
            {
                return FrameworkChatEncoding.Encode(QueryPersona.ProtocolName, new object[] {
                    slotIndex,
                    ChatEncodingHelper.Encode(ref personaSummary)
                });
            }
            /// <summary>
            /// The persona summary is decoded only after a valid slot index. On failure,
            /// InvalidArgumentType receives whatever ChatEncodingHelper left in personaSummary.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out PersonaSummary personaSummary)
            {
                slotIndex = -1;
                personaSummary = default(PersonaSummary);
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryPersona.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryPersona.ProtocolName, arguments, 0, slotIndex);
                }

                return ChatEncodingHelper.TryDecode(arguments[1], out personaSummary) || FrameworkChatEncoding.InvalidArgumentType(QueryPersona.ProtocolName, arguments, 1, personaSummary);
            }
        }

        public static class QueryPersonaResponse
        {
            internal const string ProtocolName = "query-persona-response";

            /// <summary>
            /// personaSummary arrives by value, so the ref given to ChatEncodingHelper points at
            /// this method's own copy and never at the caller's variable.
            /// </summary>
            public static string Encode(int slotIndex, PersonaSummary personaSummary, bool response)
            {
                return FrameworkChatEncoding.Encode(QueryPersonaResponse.ProtocolName, new object[] {
                    slotIndex,
                    ChatEncodingHelper.Encode(ref personaSummary),
                    response
                });
            }
            /// <summary>
            /// Parses slot index, persona summary and response in that order, and returns at the
            /// first one that fails.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out PersonaSummary personaSummary, out bool response)
            {
                slotIndex = -1;
                personaSummary = default(PersonaSummary);
                response = false;

                if (arguments.Length != 3)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(QueryPersonaResponse.ProtocolName, arguments, 3);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryPersonaResponse.ProtocolName, arguments, 0, slotIndex);
                }

                if (!ChatEncodingHelper.TryDecode(arguments[1], out personaSummary))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(QueryPersonaResponse.ProtocolName, arguments, 1, personaSummary);
                }

                return bool.TryParse(arguments[2], out response) || FrameworkChatEncoding.InvalidArgumentType(QueryPersonaResponse.ProtocolName, arguments, 2, response);
            }
        }

        public static class Ready
        {
            internal const string ProtocolName = "ready";
            /// <summary>
            /// Slot index first, ready flag second.
            /// </summary>
            public static string Encode(int slotIndex, bool ready)
            {
                return FrameworkChatEncoding.Encode(Ready.ProtocolName, new object[] { slotIndex, ready });
            }
            /// <summary>
            /// Returns -1 and false when the count is wrong. Otherwise each value comes from its
            /// TryParse, which resets it to 0 or false if the text is rejected.
            /// </summary>
            public static bool TryDecode(string[] arguments, out int slotIndex, out bool ready)
            {
                slotIndex = -1;
                ready = false;
                if (arguments.Length != 2)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(Ready.ProtocolName, arguments, 2);
                }

                if (!int.TryParse(arguments[0], out slotIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(Ready.ProtocolName, arguments, 0, slotIndex);
                }

                return bool.TryParse(arguments[1], out ready) || FrameworkChatEncoding.InvalidArgumentType(Ready.ProtocolName, arguments, 1, ready);
            }
        }

        public static class SessionSlot
        {
            internal const string ProtocolName = "slot";

            /// <summary>
            /// Writes all fifteen patch fields in SessionSlotInfo order. The network identifier
            /// goes as text, and the avatar fragments and persona summary go through
            /// ChatEncodingHelper.
            /// </summary>
            public static string Encode(Cyrotor.Mercury.Session.SessionSlot.Patch patch)
            {
                return FrameworkChatEncoding.Encode(SessionSlot.ProtocolName, new object[]
                {
                    patch.Index,
                    patch.Revision,
                    patch.NetworkIdentifier.ToString(),
                    patch.IsLocked,
                    patch.IsAlive,
                    patch.IsReady,
                    patch.FactionName,
                    patch.ColorIndex,
                    patch.UserName,
                    ChatEncodingHelper.Encode(patch.AvatarFragments),
                    patch.GameDifficulty,
                    ChatEncodingHelper.Encode(ref patch.PersonaSummary),
                    patch.DownloadableContents,
                    patch.EmpireSymbol,
                    patch.BannerOrnament
                });
            }
            /// <summary>
            /// Fills patch fields directly, through out arguments and assignments, in
            /// SessionSlotInfo order. On the first failure it returns at once, leaving earlier
            /// fields set and later ones at their default.
            /// </summary>
            public static bool TryDecode(string[] args, out Cyrotor.Mercury.Session.SessionSlot.Patch patch)
            {
                patch = default(Cyrotor.Mercury.Session.SessionSlot.Patch);
                // The literal 15 equals SessionSlotInfo.Count, and the enum value is what gets
                // reported as the expected count.
                if (args.Length != 15)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.Count);
                }

                if (!int.TryParse(args[0], out patch.Index))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.Index, patch.Index);
                }

                if (!uint.TryParse(args[1], out patch.Revision))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.Revision, patch.Revision);
                }

                // The identifier text is first tested for null or empty, then parsed. The two
                // failures are reported through different helpers for the same position.
                if (string.IsNullOrEmpty(args[2]))
                {
                    return FrameworkChatEncoding.InvalidNullOrEmptyString(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.SlotIdentifier);
                }

                if (!NetworkIdentifier.TryParse(args[2], ref patch.NetworkIdentifier))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.SlotIdentifier, patch.NetworkIdentifier);
                }

                if (!bool.TryParse(args[3], out patch.IsLocked))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.IsLocked, patch.IsLocked);
                }

                if (!bool.TryParse(args[4], out patch.IsAlive))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.IsAlive, patch.IsAlive);
                }

                if (!bool.TryParse(args[5], out patch.IsReady))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.IsReady, patch.IsReady);
                }

                // The faction name is assigned only after its emptiness check, so on rejection
                // patch.FactionName stays null.
                if (string.IsNullOrEmpty(args[6]))
                {
                    return FrameworkChatEncoding.InvalidNullOrEmptyString(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.FactionName);
                }
                patch.FactionName = args[6];

                if (!int.TryParse(args[7], out patch.ColorIndex))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.ColorIndex, patch.ColorIndex);
                }

                // User name, and game difficulty below, are copied without any check, so empty
                // values pass through.
                patch.UserName = args[8];

                // AvatarFragments and PersonaSummary are decoded by ChatEncodingHelper straight
                // into the patch fields.
                if (!ChatEncodingHelper.TryDecode(args[9], out patch.AvatarFragments))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.AvatarFragments, patch.AvatarFragments);
                }

                patch.GameDifficulty = args[10];

                if (!ChatEncodingHelper.TryDecode(args[11], out patch.PersonaSummary))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.PersonaContent, patch.PersonaSummary);
                }

                if (!int.TryParse(args[12], out patch.DownloadableContents))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.DownloadableContents, patch.DownloadableContents);
                }

                // Empty empire symbol and banner ornament texts are rejected through
                // InvalidArgumentType, which receives the still-null field. Each name is stored
                // only after its check passes.
                if (string.IsNullOrEmpty(args[13]))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.EmpireSymbol, patch.EmpireSymbol);
                }
                patch.EmpireSymbol = args[13];

                if (string.IsNullOrEmpty(args[14]))
                {
                    return FrameworkChatEncoding.InvalidArgumentType(SessionSlot.ProtocolName, args, (int)SessionSlotInfo.BannerOrnament, patch.BannerOrnament);
                }
                patch.BannerOrnament = args[14];
                // Reaching here means all fifteen positions parsed or passed their checks.
                return true;
            }
        }

        public static class Username
        {
            internal const string ProtocolName = "name";

            /// <summary>
            /// Sends the name as the only argument.
            /// </summary>
            public static string Encode(string slotName)
            {
                return FrameworkChatEncoding.Encode(Username.ProtocolName, new object[]
                {
                    slotName
                });
            }
            public static bool TryDecode(string[] arguments, out string username)
            {
                // Starts as string.Empty rather than null and is set only once a non-empty
                // argument is found, so every failure returns it empty.
                username = string.Empty;
                if (arguments.Length != 1)
                {
                    return FrameworkChatEncoding.InvalidNumberOfArguments(Username.ProtocolName, arguments, 1);
                }

                if (string.IsNullOrEmpty(arguments[0]))
                {
                    return FrameworkChatEncoding.InvalidNullOrEmptyString(Username.ProtocolName, arguments, 0);
                }

                username = arguments[0];
                return true;
            }
        }
    }
}
