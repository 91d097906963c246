/*
 * Handle pairing a slot index with an allocated bit; Unallocated has index -1 and no flags, and
 * Free clears the bit but keeps Index.
 */
namespace Cyrotor.Mercury.Persona
{
	public struct PersonaId
	{
		internal static class Masks
		{
			public const byte Allocated = 1;
		}

		internal static PersonaId Unallocated = new PersonaId
		{
			Flags = 0,
			Index = -1
		};

		internal int Index;

		internal byte Flags;

		public bool Allocated => (Flags & 1) != 0;

		public PersonaId(int index)
		{
			Index = index;
			Flags = 1;
		}

		public void Free()
		{
			Flags = 0;
		}
	}
}
