/*
 * Summarises a save for the save list without loading the save itself. The reading constructor
 * sets the default entry names, then opens the container and fills the properties from its
 * "Metadata.json" entry, falling back to defaults for missing keys. The writing constructor copies
 * what it needs from a descriptor and is valid at once. Save writes the keys that ToJson builds,
 * the same keys that TryLoad reads back. SaveHelper then uses DescriptorFileName, SandboxFileName,
 * AIFileName and Version to find the parts of the save in the container.
 */
using System;
using System.Globalization;
using System.Text;
using Cyrotor.Framework.Storage;
using Cyrotor.Serialization;
using Newtonsoft.Json.Linq;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// The summary a save container carries beside the save itself, so that the save list can show
	/// a save without loading it: its title, date, turn, era and faction, and where in the container
	/// the descriptor, sandbox and AI are. It is kept as the container's
	/// <see cref="EntryName"/> entry (JSON).
	/// </summary>
	public class GameSaveMetadata
	{
		/// <summary>
		/// The container entry that holds the metadata.
		/// </summary>
		public const string EntryName = "Metadata.json";

		/// <summary>
		/// Default entry names for the three parts of a save. They are used when the metadata names
		/// none, and written into new metadata.
		/// </summary>
		public const string DefaultDescriptorFileName = "Descriptor";

		public const string DefaultSandboxFileName = "Sandbox";

		public const string DefaultAIFileName = "AI";

		/// <summary>
		/// Reads the metadata of a stored save; <see cref="IsValid"/> is false when the container or
		/// its metadata cannot be read.
		/// </summary>
		public GameSaveMetadata(StorageContainerInfo storageContainerInfo)
		{
			// The defaults are set before TryLoad, so a load that fails or stops early still
			// leaves usable entry names and the V1 layout.
			this.StorageContainerInfo = storageContainerInfo;
			this.SetDefaultFileNames();
			this.IsValid = this.TryLoad();
		}

		/// <summary>
		/// The metadata of a save about to be written from its descriptor, in the current layout.
		/// </summary>
		public GameSaveMetadata(GameSaveDescriptor gameSaveDescriptor)
			: this(gameSaveDescriptor, GameSaveContainerContentVersion.V1, SerializationFormat.Binary)
		{
		}

		public GameSaveMetadata(GameSaveDescriptor gameSaveDescriptor, GameSaveContainerContentVersion version, SerializationFormat serializationFormat)
		{
			// SetDefaultFileNames also sets Version to V1, so it must run first; the parameter
			// then overrides it.
			this.SetDefaultFileNames();
			this.Version = version;
			this.SerializationFormat = serializationFormat;
			// Local time of creation. ToJson writes it in round-trip form, so TryLoad gets back
			// the same kind of time.
			this.DateTime = DateTime.Now;
			if (gameSaveDescriptor != null)
			{
				this.StorageContainerInfo = gameSaveDescriptor.StorageContainerInfo;
				this.Title = gameSaveDescriptor.Title;
				this.Turn = gameSaveDescriptor.Turn;
				// A null scenario becomes an empty string rather than null.
				this.ScenarioName = gameSaveDescriptor.ScenarioName != null ? gameSaveDescriptor.ScenarioName.ToString() : string.Empty;
				this.SerializationToleranceLevel = gameSaveDescriptor.Version.SerializationToleranceLevel;
				if (gameSaveDescriptor.GameSaveSessionDescriptor != null)
				{
					// IsSoloSave stays false when the descriptor has no session descriptor.
					this.IsSoloSave = gameSaveDescriptor.GameSaveSessionDescriptor.SessionMode == Cyrotor.Framework.Session.SessionMode.SinglePlayer;
				}

				// The faction shown is that of slot 0. It stays null when there are no slots or
				// slot 0 is null, and ToJson then writes it as an empty string.
				if (gameSaveDescriptor.GameSaveSessionSlotDescriptors != null && gameSaveDescriptor.GameSaveSessionSlotDescriptors.Length > 0 && gameSaveDescriptor.GameSaveSessionSlotDescriptors[0] != null)
				{
					this.FactionName = gameSaveDescriptor.GameSaveSessionSlotDescriptors[0].FactionDefinitionName;
				}
			}

			// Made from a descriptor, the metadata counts as valid without any read.
			this.IsValid = true;
		}

		public StorageContainerInfo StorageContainerInfo { get; private set; }

		/// <summary>
		/// True when the metadata was read (or made from a descriptor).
		/// </summary>
		public bool IsValid { get; private set; }

		/// <summary>
		/// The layout of the container.
		/// </summary>
		public GameSaveContainerContentVersion Version { get; private set; }

		public SerializationFormat SerializationFormat { get; private set; }

		public int SerializationToleranceLevel { get; set; }

		public string Title { get; set; }

		public DateTime DateTime { get; set; }

		public int Turn { get; set; }

		public string EraName { get; set; }

		public string FactionName { get; set; }

		public string ScenarioName { get; set; }

		public bool IsSoloSave { get; set; }

		public string DescriptorFileName { get; set; }

		public string SandboxFileName { get; set; }

		public string AIFileName { get; set; }

		/// <summary>
		/// Writes the metadata into the container being written.
		/// </summary>
		public void Save(IStorageContainerWriteHandle handle)
		{
			// Stored as indented UTF-8 JSON, the encoding that TryLoad decodes with.
			handle.WriteAllBytes(GameSaveMetadata.EntryName, Encoding.UTF8.GetBytes(this.ToJson().ToString(Newtonsoft.Json.Formatting.Indented)));
		}

		public JObject ToJson()
		{
			return new JObject
			{
				["Title"] = this.Title ?? string.Empty,
				["DateTime"] = this.DateTime.ToString("o", CultureInfo.InvariantCulture),
				["Turn"] = this.Turn,
				["EraName"] = this.EraName ?? string.Empty,
				["FactionName"] = this.FactionName ?? string.Empty,
				["ScenarioName"] = this.ScenarioName ?? string.Empty,
				["IsSoloSave"] = this.IsSoloSave,
				["Version"] = this.Version.ToString(),
				["SerializationFormat"] = this.SerializationFormat.ToString(),
				["SerializationToleranceLevel"] = this.SerializationToleranceLevel,
				["DescriptorFileName"] = this.DescriptorFileName ?? string.Empty,
				["SandboxFileName"] = this.SandboxFileName ?? string.Empty,
				["AIFileName"] = this.AIFileName ?? string.Empty
			};
		}

		public override string ToString()
		{
			return string.Format("{0} ({1}, turn {2})", this.Title, this.DateTime, this.Turn);
		}

		private void SetDefaultFileNames()
		{
			this.DescriptorFileName = GameSaveMetadata.DefaultDescriptorFileName;
			this.SandboxFileName = GameSaveMetadata.DefaultSandboxFileName;
			this.AIFileName = GameSaveMetadata.DefaultAIFileName;
			this.Version = GameSaveContainerContentVersion.V1;
		}

		private bool TryLoad()
		{
			// A missing container gives false without opening anything.
			if (!this.StorageContainerInfo.ContainerExists())
			{
				return false;
			}

			IStorageContainerReadHandle handle = null;
			try
			{
				// The open is asynchronous; waiting on it makes the constructor blocking.
				AsyncOperation<IStorageContainerReadHandle> openOperation = this.StorageContainerInfo.OpenStorageContainerRead();
				openOperation.WaitForCompletion();
				handle = openOperation.Result;
				// A handle without the metadata entry gives false. The finally block still closes
				// a handle that was opened.
				if (handle == null || !handle.Exists(GameSaveMetadata.EntryName))
				{
					return false;
				}

				// Malformed JSON, or JSON that is not an object, throws here and ends in the catch
				// below.
				JObject json = JObject.Parse(Encoding.UTF8.GetString(handle.ReadAllBytes(GameSaveMetadata.EntryName)));
				this.Title = (string)json["Title"];
				DateTime dateTime;
				this.DateTime = DateTime.TryParse((string)json["DateTime"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime) ? dateTime : default(DateTime);
				// A missing key gives a null token, which casts to a null int? and falls back to
				// 0.
				this.Turn = (int?)json["Turn"] ?? 0;
				this.EraName = (string)json["EraName"];
				this.FactionName = (string)json["FactionName"];
				this.ScenarioName = (string)json["ScenarioName"];
				this.IsSoloSave = (bool?)json["IsSoloSave"] ?? false;
				GameSaveContainerContentVersion version;
				// A missing or unknown name falls back to V1, the layout with three separate
				// entries.
				this.Version = Enum.TryParse((string)json["Version"], out version) ? version : GameSaveContainerContentVersion.V1;
				SerializationFormat serializationFormat;
				this.SerializationFormat = Enum.TryParse((string)json["SerializationFormat"], out serializationFormat) ? serializationFormat : SerializationFormat.Binary;
				this.SerializationToleranceLevel = (int?)json["SerializationToleranceLevel"] ?? 0;
				// The defaults apply only to missing or null keys. An empty name written by ToJson
				// stays empty, and SaveHelper.ReadEntry then treats that part as absent.
				this.DescriptorFileName = (string)json["DescriptorFileName"] ?? GameSaveMetadata.DefaultDescriptorFileName;
				this.SandboxFileName = (string)json["SandboxFileName"] ?? GameSaveMetadata.DefaultSandboxFileName;
				this.AIFileName = (string)json["AIFileName"] ?? GameSaveMetadata.DefaultAIFileName;
				return true;
			}
			catch (Exception exception)
			{
				// Any read or parse failure is only logged, and IsValid becomes false.
				Diagnostics.LogWarning("Cannot read the metadata of the save '{0}': {1}", this.StorageContainerInfo.Name, exception.Message);
				return false;
			}
			finally
			{
				if (handle != null)
				{
					// The close is waited on as well, so the container is released before the
					// constructor returns, on every path where it was opened.
					this.StorageContainerInfo.CloseStorageContainer(handle).WaitForCompletion();
				}
			}
		}
	}
}
