using Cyrotor.IO;
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// Everything that identifies and describes a persona: its unique key, its content (archetypes,
	/// biases, strengths) and its avatar. This is what session slots, the chat encoding and the
	/// player profile carry.
	/// </summary>
	public struct PersonaSummary
	{
		/// <summary>
		/// Where a persona comes from. The order is stored in the registry by name, not by value.
		/// </summary>
		public enum PersonaDomain
		{
			/// <summary>
			/// The local player's own persona.
			/// </summary>
			Local,

			/// <summary>
			/// A preset persona shipped with the game.
			/// </summary>
			Cyrotor,

			/// <summary>
			/// Another player's persona.
			/// </summary>
			Other,

			/// <summary>
			/// A player's persona read from the profile server.
			/// </summary>
			Player,

			/// <summary>
			/// An influencer's persona read from the profile server.
			/// </summary>
			Influencer
		}

		/// <summary>
		/// A persona's identity: its domain and an identifier unique within that domain.
		/// </summary>
		public struct PersonaUniqueKey
		{
			public PersonaDomain Domain;

			public long UniqueIdentifier;

			public override string ToString()
			{
				return string.Format("{0}:{1}", this.Domain, this.UniqueIdentifier);
			}
		}

		public PersonaUniqueKey Key;

		public PersonaContent PersonaContent;

		public AvatarSummary AvatarSummary;

		/// <summary>
		/// Copies the summary into other without sharing arrays.
		/// </summary>
		public void CopyTo(ref PersonaSummary other)
		{
			other.Key = this.Key;
			this.PersonaContent.CopyTo(ref other.PersonaContent);
			this.AvatarSummary.CopyTo(ref other.AvatarSummary);
		}

		/// <summary>
		/// Writes the content and the avatar (not the key, which the server holds) in the order
		/// that <see cref="Unpack"/> reads: content version, name, archetype values, biases,
		/// strengths, then the avatar's version and slot keys. Each array is written as a byte count
		/// followed by that many bytes.
		/// </summary>
		public void Pack(BinaryMemoryStream writer)
		{
			writer.Write(this.PersonaContent.Version);
			writer.Write(this.PersonaContent.Name ?? string.Empty);
			PersonaSummary.PackArray(writer, this.PersonaContent.ArchetypeValues, this.PersonaContent.ArchetypeValues != null ? this.PersonaContent.ArchetypeValues.Length : 0);
			PersonaSummary.PackArray(writer, this.PersonaContent.Biases, this.PersonaContent.BiasCount);
			PersonaSummary.PackArray(writer, this.PersonaContent.Strengths, this.PersonaContent.StrengthCount);
			writer.Write(this.AvatarSummary.Version);
			PersonaSummary.PackArray(writer, this.AvatarSummary.ElementKeyBySlots, this.AvatarSummary.ElementKeyBySlots != null ? this.AvatarSummary.ElementKeyBySlots.Length : 0);
		}

		/// <summary>
		/// Reads what <see cref="Pack"/> wrote. The key is left as it is.
		/// </summary>
		public void Unpack(BinaryMemoryStream reader)
		{
			this.PersonaContent.Version = reader.ReadByte();
			this.PersonaContent.Name = reader.ReadString();
			PersonaSummary.UnpackArray(reader, ref this.PersonaContent.ArchetypeValues);
			this.PersonaContent.BiasCount = PersonaSummary.UnpackArray(reader, ref this.PersonaContent.Biases);
			this.PersonaContent.StrengthCount = PersonaSummary.UnpackArray(reader, ref this.PersonaContent.Strengths);
			this.AvatarSummary.Version = reader.ReadByte();
			PersonaSummary.UnpackArray(reader, ref this.AvatarSummary.ElementKeyBySlots);
		}

		private static void PackArray(BinaryMemoryStream writer, byte[] array, int count)
		{
			if (array == null)
			{
				count = 0;
			}

			writer.Write((byte)count);
			for (int index = 0; index < count; index++)
			{
				writer.Write(array[index]);
			}
		}

		private static byte UnpackArray(BinaryMemoryStream reader, ref byte[] array)
		{
			byte count = reader.ReadByte();
			if (array == null || array.Length != count)
			{
				array = new byte[count];
			}

			for (int index = 0; index < count; index++)
			{
				array[index] = reader.ReadByte();
			}

			return count;
		}
	}
}
