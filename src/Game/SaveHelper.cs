/*
 * Moves the parts of a save between their raw bytes and a storage container, at the entry names
 * the save's metadata gives. A V0 layout has only its descriptor entry read. The descriptor
 * travels as indented UTF-8 JSON, built by SerializeGameSaveDescriptor and parsed back by
 * DeserializeGameSaveDescriptor. Every LoadGameSaveDescriptor overload ends in that parser,
 * whether the bytes come from an open container, a file or a stream. Missing parts come back as
 * null, and missing JSON keys as defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Serialization;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// Reads and writes the parts of a game save in its storage container: the descriptor (kept as
	/// JSON), the sandbox and the AI, at the entries that the save's metadata names. A V0 container
	/// holds the whole save in its descriptor entry.
	/// </summary>
	public static class SaveHelper
	{
		/// <summary>
		/// True when a save can be written. Saves go to local storage, which has no quota here.
		/// </summary>
		public static bool CanPerformStandardSave()
		{
			// Always true.
			return true;
		}

		/// <summary>
		/// Reads the descriptor of the save in an open container; null when it cannot be read.
		/// </summary>
		public static GameSaveDescriptor LoadGameSaveDescriptor(IStorageContainerReadHandle readHandle, GameSaveMetadata gameSaveMetadata)
		{
			// Null when either argument is null or the descriptor entry is absent.
			if (readHandle == null || gameSaveMetadata == null || !readHandle.Exists(gameSaveMetadata.DescriptorFileName))
			{
				return null;
			}

			// StorageContainerInfo is not part of the JSON. It is filled from the handle so that
			// the descriptor knows which container it came from.
			GameSaveDescriptor gameSaveDescriptor = SaveHelper.DeserializeGameSaveDescriptor(readHandle.ReadAllBytes(gameSaveMetadata.DescriptorFileName));
			if (gameSaveDescriptor != null)
			{
				gameSaveDescriptor.StorageContainerInfo = readHandle.StorageContainerInfo;
			}

			return gameSaveDescriptor;
		}

		/// <summary>
		/// Reads the descriptor of a save file.
		/// </summary>
		public static GameSaveDescriptor LoadGameSaveDescriptor(string filePath)
		{
			// File errors are not caught here; only unreadable JSON gives null.
			return SaveHelper.DeserializeGameSaveDescriptor(File.ReadAllBytes(filePath));
		}

		/// <summary>
		/// Reads a descriptor from a stream (the descriptor bytes a client downloads from the
		/// server).
		/// </summary>
		public static GameSaveDescriptor LoadGameSaveDescriptor(Stream stream, SerializationFormat serializationFormat)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The stream is copied from its current position to its end and is not disposed
				// here.
				stream.CopyTo(memoryStream);
				return SaveHelper.DeserializeGameSaveDescriptor(memoryStream.ToArray());
			}
		}

		/// <summary>
		/// Reads the raw parts of the save in an open container; a part the container does not hold
		/// is left null. A V0 container gives its whole content as the descriptor.
		/// </summary>
		public static void ReadStorageContainerContentToBytes(IStorageContainerReadHandle readHandle, GameSaveMetadata gameSaveMetadata, ref byte[] descriptorBytes, ref byte[] sandboxBytes, ref byte[] aiBytes)
		{
			// The descriptor entry is read for every layout.
			descriptorBytes = SaveHelper.ReadEntry(readHandle, gameSaveMetadata.DescriptorFileName);
			if (gameSaveMetadata.Version == GameSaveContainerContentVersion.V0)
			{
				// For V0 the sandbox and AI references keep the values the caller passed in.
				return;
			}

			sandboxBytes = SaveHelper.ReadEntry(readHandle, gameSaveMetadata.SandboxFileName);
			aiBytes = SaveHelper.ReadEntry(readHandle, gameSaveMetadata.AIFileName);
		}

		/// <summary>
		/// Writes the raw parts of a save into a container being written; null parts are skipped.
		/// </summary>
		public static void WriteBytesToStorageContainerContent(IStorageContainerWriteHandle writeHandle, GameSaveMetadata gameSaveMetadata, byte[] descriptorBytes, byte[] sandboxBytes, byte[] aiBytes)
		{
			// A null part writes no entry, so the container then holds only the parts given.
			if (descriptorBytes != null)
			{
				writeHandle.WriteAllBytes(gameSaveMetadata.DescriptorFileName, descriptorBytes);
			}

			if (sandboxBytes != null)
			{
				writeHandle.WriteAllBytes(gameSaveMetadata.SandboxFileName, sandboxBytes);
			}

			if (aiBytes != null)
			{
				writeHandle.WriteAllBytes(gameSaveMetadata.AIFileName, aiBytes);
			}
		}

		/// <summary>
		/// The descriptor as the JSON bytes that the Load methods read.
		/// </summary>
		public static byte[] SerializeGameSaveDescriptor(GameSaveDescriptor gameSaveDescriptor)
		{
			// Version is nested so that each of its numbers can be read back separately;
			// Accessibility is stored by enum name.
			JObject json = new JObject
			{
				["Title"] = gameSaveDescriptor.Title ?? string.Empty,
				["Version"] = new JObject
				{
					["Major"] = gameSaveDescriptor.Version.Major,
					["Minor"] = gameSaveDescriptor.Version.Minor,
					["Revision"] = gameSaveDescriptor.Version.Revision,
					["Accessibility"] = gameSaveDescriptor.Version.Accessibility.ToString(),
					["SerializationToleranceLevel"] = gameSaveDescriptor.Version.SerializationToleranceLevel
				},
				["Turn"] = gameSaveDescriptor.Turn,
				["ScenarioName"] = gameSaveDescriptor.ScenarioName != null ? gameSaveDescriptor.ScenarioName.ToString() : string.Empty,
				["OriginatedFromStateShare"] = gameSaveDescriptor.OriginatedFromStateShare,
				["PublisherName"] = gameSaveDescriptor.PublisherName ?? string.Empty,
				["PublisherFame"] = gameSaveDescriptor.PublisherFame
			};
			JArray mods = new JArray();
			// The null check sits in the loop condition, so a null ModsLoaded writes an empty
			// "Mods" array.
			for (int index = 0; gameSaveDescriptor.ModsLoaded != null && index < gameSaveDescriptor.ModsLoaded.Length; index++)
			{
				// Versions are paired by index. With three mods and two versions, the third mod
				// gets an empty version.
				string version = gameSaveDescriptor.ModsLoadedVersion != null && index < gameSaveDescriptor.ModsLoadedVersion.Length ? gameSaveDescriptor.ModsLoadedVersion[index] : string.Empty;
				// A null mod name is written as JSON null, which the reader turns into an empty
				// name.
				mods.Add(new JObject { ["Name"] = gameSaveDescriptor.ModsLoaded[index]?.ToString(), ["Version"] = version });
			}

			json["Mods"] = mods;
			GameSaveSessionDescriptor session = gameSaveDescriptor.GameSaveSessionDescriptor;
			if (session != null)
			{
				JObject metadata = new JObject();
				// Pairs with a null key are dropped. For a repeated key the indexer keeps the last
				// value, so two pairs keyed "a" leave only the second.
				for (int index = 0; session.Metadata != null && index < session.Metadata.Length; index++)
				{
					if (session.Metadata[index].Key != null)
					{
						metadata[session.Metadata[index].Key] = session.Metadata[index].Value;
					}
				}

				// With no session descriptor the "Session" key is left out, and the reader then
				// leaves GameSaveSessionDescriptor null.
				json["Session"] = new JObject
				{
					["SessionMode"] = session.SessionMode.ToString(),
					["MatchmakingLobbyType"] = session.MatchmakingLobbyType.ToString(),
					["Metadata"] = metadata
				};
			}

			JArray slots = new JArray();
			for (int index = 0; gameSaveDescriptor.GameSaveSessionSlotDescriptors != null && index < gameSaveDescriptor.GameSaveSessionSlotDescriptors.Length; index++)
			{
				GameSaveSessionSlotDescriptor slot = gameSaveDescriptor.GameSaveSessionSlotDescriptors[index];
				// A null slot is written as JSON null so that later slots keep their index.
				slots.Add(slot == null ? (JToken)JValue.CreateNull() : new JObject
				{
					["UserCredentials"] = slot.UserCredentials,
					["IsAlive"] = slot.IsAlive,
					["ColorIndex"] = slot.ColorIndex,
					["FactionDefinitionName"] = slot.FactionDefinitionName,
					["GameDifficulty"] = slot.GameDifficulty,
					["EmpireSymbol"] = slot.EmpireSymbol,
					["EmpireBannerOrnament"] = slot.EmpireBannerOrnament
				});
			}

			json["Slots"] = slots;
			return Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.Indented));
		}

		/// <summary>
		/// Reads the JSON bytes that <see cref="SerializeGameSaveDescriptor"/> writes; null when they
		/// are not a descriptor.
		/// </summary>
		public static GameSaveDescriptor DeserializeGameSaveDescriptor(byte[] bytes)
		{
			JObject json;
			try
			{
				// A null array, bad UTF-8 text or JSON that is not an object all throw here, are
				// logged, and give null.
				json = JObject.Parse(Encoding.UTF8.GetString(bytes));
			}
			catch (Exception exception)
			{
				Diagnostics.LogWarning("The save descriptor cannot be read: {0}", exception.Message);
				return null;
			}

			GameSaveDescriptor gameSaveDescriptor = new GameSaveDescriptor();
			gameSaveDescriptor.Title = (string)json["Title"];
			JObject version = json["Version"] as JObject;
			if (version != null)
			{
				Cyrotor.Framework.Accessibility accessibility;
				// An unreadable Accessibility leaves its default value; missing numbers below
				// become 0.
				Enum.TryParse((string)version["Accessibility"], out accessibility);
				gameSaveDescriptor.Version = new Cyrotor.Framework.Version((int?)version["Major"] ?? 0, (int?)version["Minor"] ?? 0, (int?)version["Revision"] ?? 0, accessibility, (int?)version["SerializationToleranceLevel"] ?? 0);
			}

			gameSaveDescriptor.Turn = (int?)json["Turn"] ?? 0;
			string scenarioName = (string)json["ScenarioName"];
			// An empty or missing name becomes StaticString.Empty, matching the empty string the
			// writer stores for a null scenario.
			gameSaveDescriptor.ScenarioName = string.IsNullOrEmpty(scenarioName) ? StaticString.Empty : new StaticString(scenarioName);
			gameSaveDescriptor.OriginatedFromStateShare = (bool?)json["OriginatedFromStateShare"] ?? false;
			gameSaveDescriptor.PublisherName = (string)json["PublisherName"];
			gameSaveDescriptor.PublisherFame = (int?)json["PublisherFame"] ?? 0;
			JArray mods = json["Mods"] as JArray;
			int modCount = mods != null ? mods.Count : 0;
			// Both mod arrays are always created, with zero length when "Mods" is absent, so they
			// are never null after a read.
			gameSaveDescriptor.ModsLoaded = new StaticString[modCount];
			gameSaveDescriptor.ModsLoadedVersion = new string[modCount];
			for (int index = 0; index < modCount; index++)
			{
				// A missing mod name becomes an empty name, while a missing version stays null.
				gameSaveDescriptor.ModsLoaded[index] = new StaticString((string)mods[index]["Name"] ?? string.Empty);
				gameSaveDescriptor.ModsLoadedVersion[index] = (string)mods[index]["Version"];
			}

			JObject session = json["Session"] as JObject;
			if (session != null)
			{
				GameSaveSessionDescriptor sessionDescriptor = new GameSaveSessionDescriptor();
				SessionMode sessionMode;
				// An unknown mode or lobby type leaves the field at its default.
				if (Enum.TryParse((string)session["SessionMode"], out sessionMode))
				{
					sessionDescriptor.SessionMode = sessionMode;
				}

				LobbyType lobbyType;
				if (Enum.TryParse((string)session["MatchmakingLobbyType"], out lobbyType))
				{
					sessionDescriptor.MatchmakingLobbyType = lobbyType;
				}

				List<KeyValuePair<string, string>> metadata = new List<KeyValuePair<string, string>>();
				JObject metadataJson = session["Metadata"] as JObject;
				if (metadataJson != null)
				{
					foreach (KeyValuePair<string, JToken> pair in metadataJson)
					{
						metadata.Add(new KeyValuePair<string, string>(pair.Key, (string)pair.Value));
					}
				}

				// Metadata is an empty array, not null, whenever a session was read.
				sessionDescriptor.Metadata = metadata.ToArray();
				gameSaveDescriptor.GameSaveSessionDescriptor = sessionDescriptor;
			}

			JArray slots = json["Slots"] as JArray;
			if (slots != null)
			{
				// The array has one entry per JSON slot; entries that are not objects stay null at
				// their index.
				gameSaveDescriptor.GameSaveSessionSlotDescriptors = new GameSaveSessionSlotDescriptor[slots.Count];
				for (int index = 0; index < slots.Count; index++)
				{
					JObject slot = slots[index] as JObject;
					if (slot == null)
					{
						continue;
					}

					gameSaveDescriptor.GameSaveSessionSlotDescriptors[index] = new GameSaveSessionSlotDescriptor
					{
						UserCredentials = (string)slot["UserCredentials"],
						IsAlive = (bool?)slot["IsAlive"] ?? false,
						ColorIndex = (int?)slot["ColorIndex"] ?? -1,
						FactionDefinitionName = (string)slot["FactionDefinitionName"],
						GameDifficulty = (string)slot["GameDifficulty"],
						EmpireSymbol = (string)slot["EmpireSymbol"],
						EmpireBannerOrnament = (string)slot["EmpireBannerOrnament"]
					};
				}
			}

			return gameSaveDescriptor;
		}

		private static byte[] ReadEntry(IStorageContainerReadHandle readHandle, string entryName)
		{
			// An empty entry name or an absent entry gives null rather than an exception.
			return !string.IsNullOrEmpty(entryName) && readHandle.Exists(entryName) ? readHandle.ReadAllBytes(entryName) : null;
		}
	}
}
