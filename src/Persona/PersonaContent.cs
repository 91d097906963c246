using System;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// What a persona is made of, as byte keys: one archetype value per category, then the used
	/// biases and strengths. Only the first <see cref="BiasCount"/> and <see cref="StrengthCount"/>
	/// entries of their arrays are meaningful. A <see cref="Version"/> of 255 marks "no content" in
	/// the chat encoding.
	/// </summary>
	public struct PersonaContent
	{
		public byte Version;

		public string Name;

		/// <summary>
		/// One <see cref="PersonaArchetypeValue"/> per <see cref="PersonaArchetypeCategories"/>, as
		/// bytes.
		/// </summary>
		public byte[] ArchetypeValues;

		public byte[] Biases;

		public byte BiasCount;

		public byte[] Strengths;

		public byte StrengthCount;

		/// <summary>
		/// Copies the content into other without sharing arrays: other's arrays are reused when
		/// they are long enough, otherwise replaced. A null array here gives a null array there.
		/// </summary>
		public void CopyTo(ref PersonaContent other)
		{
			other.Version = this.Version;
			other.Name = this.Name;
			PersonaContent.CopyArray(this.ArchetypeValues, ref other.ArchetypeValues, this.ArchetypeValues != null ? this.ArchetypeValues.Length : 0, exactLength: true);
			other.BiasCount = this.BiasCount;
			PersonaContent.CopyArray(this.Biases, ref other.Biases, this.BiasCount, exactLength: false);
			other.StrengthCount = this.StrengthCount;
			PersonaContent.CopyArray(this.Strengths, ref other.Strengths, this.StrengthCount, exactLength: false);
		}

		internal static void CopyArray(byte[] source, ref byte[] destination, int count, bool exactLength)
		{
			if (source == null)
			{
				destination = null;
				return;
			}

			int length = exactLength ? source.Length : Math.Max(count, 0);
			if (destination == null || destination == source || (exactLength ? destination.Length != length : destination.Length < length))
			{
				destination = new byte[length];
			}

			Array.Copy(source, destination, Math.Min(length, source.Length));
		}
	}
}
