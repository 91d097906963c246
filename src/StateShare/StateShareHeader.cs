using System.IO;
using Cyrotor.IO;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.StateShare
{
	/// <summary>
	/// The header of a shared state: who published it and with what fame, the world seed and game
	/// options it was played with, and one entry per empire slot (faction, difficulty, colour,
	/// symbol, persona and avatar). A game started from the shared state sets its lobby from it.
	/// </summary>
	public class StateShareHeader
	{
		/// <summary>
		/// One empire slot of the shared state. Faction, difficulty and symbol are byte keys of
		/// their definitions; an EmpireSymbolId of 0xFF means no symbol.
		/// </summary>
		public struct SlotInfo
		{
			public byte FactionId;

			public byte GameDifficultyId;

			public int ColorId;

			public byte EmpireSymbolId;

			public PersonaContent PersonaContent;

			public AvatarSummary AvatarSummary;
		}

		/// <summary>
		/// The name of the player who published the shared state.
		/// </summary>
		public string UserName;

		/// <summary>
		/// The fame the publisher had reached.
		/// </summary>
		public int Fame;

		public int WorldSeed;

		public GameOptionSummary GameOptionSummary;

		public SlotInfo[] Slots = new SlotInfo[0];

		/// <summary>
		/// Reads the header from the stream, starting at startPosition, in this order: user name,
		/// fame, world seed, the game options (a byte count, then an option id and a choice byte
		/// each), the slots (a byte count, then for each: faction, difficulty, colour and symbol
		/// bytes, the persona content and the avatar). Byte arrays are a byte count followed by
		/// their bytes.
		/// </summary>
		public void Unpack(BinaryMemoryStream stream, int startPosition)
		{
			stream.Seek(startPosition, SeekOrigin.Begin);
			this.UserName = stream.ReadString();
			this.Fame = stream.ReadInt32();
			this.WorldSeed = stream.ReadInt32();
			this.GameOptionSummary = default(GameOptionSummary);
			int optionCount = stream.ReadByte();
			for (int index = 0; index < optionCount; index++)
			{
				byte optionId = stream.ReadByte();
				byte choice = stream.ReadByte();
				this.GameOptionSummary.Add(optionId, choice);
			}

			int slotCount = stream.ReadByte();
			this.Slots = new SlotInfo[slotCount];
			for (int index = 0; index < slotCount; index++)
			{
				ref SlotInfo slot = ref this.Slots[index];
				slot.FactionId = stream.ReadByte();
				slot.GameDifficultyId = stream.ReadByte();
				slot.ColorId = stream.ReadByte();
				slot.EmpireSymbolId = stream.ReadByte();
				slot.PersonaContent.Version = stream.ReadByte();
				slot.PersonaContent.Name = stream.ReadString();
				slot.PersonaContent.ArchetypeValues = StateShareHeader.ReadArray(stream);
				slot.PersonaContent.Biases = StateShareHeader.ReadArray(stream);
				slot.PersonaContent.BiasCount = (byte)slot.PersonaContent.Biases.Length;
				slot.PersonaContent.Strengths = StateShareHeader.ReadArray(stream);
				slot.PersonaContent.StrengthCount = (byte)slot.PersonaContent.Strengths.Length;
				slot.AvatarSummary.Version = stream.ReadByte();
				slot.AvatarSummary.ElementKeyBySlots = StateShareHeader.ReadArray(stream);
			}
		}

		/// <summary>
		/// Writes the header to the stream in the order that Unpack reads it.
		/// </summary>
		public void Pack(BinaryMemoryStream stream)
		{
			stream.Write(this.UserName);
			stream.Write(this.Fame);
			stream.Write(this.WorldSeed);
			stream.Write((byte)this.GameOptionSummary.GameOptionCount);
			for (int index = 0; index < this.GameOptionSummary.GameOptionCount; index++)
			{
				stream.Write((byte)this.GameOptionSummary.GameOptionIds.GetValue(index));
				stream.Write(this.GameOptionSummary.GetOptionChoiceAt(index));
			}

			stream.Write((byte)this.Slots.Length);
			for (int index = 0; index < this.Slots.Length; index++)
			{
				ref SlotInfo slot = ref this.Slots[index];
				stream.Write(slot.FactionId);
				stream.Write(slot.GameDifficultyId);
				stream.Write((byte)slot.ColorId);
				stream.Write(slot.EmpireSymbolId);
				stream.Write(slot.PersonaContent.Version);
				stream.Write(slot.PersonaContent.Name);
				StateShareHeader.WriteArray(stream, slot.PersonaContent.ArchetypeValues, slot.PersonaContent.ArchetypeValues?.Length ?? 0);
				StateShareHeader.WriteArray(stream, slot.PersonaContent.Biases, slot.PersonaContent.BiasCount);
				StateShareHeader.WriteArray(stream, slot.PersonaContent.Strengths, slot.PersonaContent.StrengthCount);
				stream.Write(slot.AvatarSummary.Version);
				StateShareHeader.WriteArray(stream, slot.AvatarSummary.ElementKeyBySlots, slot.AvatarSummary.ElementKeyBySlots?.Length ?? 0);
			}
		}

		private static void WriteArray(BinaryMemoryStream stream, byte[] bytes, int count)
		{
			stream.Write((byte)count);
			for (int index = 0; index < count; index++)
			{
				stream.Write(bytes[index]);
			}
		}

		private static byte[] ReadArray(BinaryMemoryStream stream)
		{
			int count = stream.ReadByte();
			byte[] bytes = new byte[count];
			for (int index = 0; index < count; index++)
			{
				bytes[index] = stream.ReadByte();
			}

			return bytes;
		}
	}
}
