// Stand-in for the game's interop empire misc flags, read through each of the flag enums that name its bits.
namespace Cyrotor.Mercury.Interop
{
	public struct EmpireMiscFlagSet
	{
		public int Value;

		public static implicit operator EmpireMiscFlagSet(int value)
		{
			return new EmpireMiscFlagSet { Value = value };
		}

		public static explicit operator int(EmpireMiscFlagSet flags)
		{
			return flags.Value;
		}

		public static EmpireMiscFlags operator &(EmpireMiscFlagSet flags, EmpireMiscFlags mask)
		{
			return (EmpireMiscFlags)flags.Value & mask;
		}

		public static EmpireInfoFlags operator &(EmpireMiscFlagSet flags, EmpireInfoFlags mask)
		{
			return (EmpireInfoFlags)flags.Value & mask;
		}

		public static EmpireInfoMiscFlags operator &(EmpireMiscFlagSet flags, EmpireInfoMiscFlags mask)
		{
			return (EmpireInfoMiscFlags)flags.Value & mask;
		}

		public static MajorEmpireMiscFlags operator &(EmpireMiscFlagSet flags, MajorEmpireMiscFlags mask)
		{
			return (MajorEmpireMiscFlags)flags.Value & mask;
		}

		public static EmpireFlags operator &(EmpireMiscFlagSet flags, EmpireFlags mask)
		{
			return (EmpireFlags)flags.Value & mask;
		}

		public static EmpireInfo.Flags operator &(EmpireMiscFlagSet flags, EmpireInfo.Flags mask)
		{
			return (EmpireInfo.Flags)flags.Value & mask;
		}

		public static EmpireInfo.Misc operator &(EmpireMiscFlagSet flags, EmpireInfo.Misc mask)
		{
			return (EmpireInfo.Misc)flags.Value & mask;
		}
	}
}
