// Stand-in for the game's army action failure flags: two flag words (first and second) combined as one value.
namespace Cyrotor.Mercury.Interop
{
	using System;

	public partial struct ArmyActionFailureFlags : IEquatable<ArmyActionFailureFlags>
	{
		public static readonly ArmyActionFailureFlags None = default(ArmyActionFailureFlags);

		public static readonly ArmyActionFailureFlags CannotAttackWithoutGuns = ArmyActionFailureFlags.FromExtra(1UL << 0);

		public static readonly ArmyActionFailureFlags CannotBeLand = ArmyActionFailureFlags.FromExtra(1UL << 1);

		public static readonly ArmyActionFailureFlags CannotControlMilitaryForce = ArmyActionFailureFlags.FromExtra(1UL << 2);

		public static readonly ArmyActionFailureFlags CannotParticipateInMilitaryConflict = ArmyActionFailureFlags.FromExtra(1UL << 3);

		public static readonly ArmyActionFailureFlags EmpireAtWar = ArmyActionFailureFlags.FromExtra(1UL << 4);

		public static readonly ArmyActionFailureFlags EmpireIsDead = ArmyActionFailureFlags.FromExtra(1UL << 5);

		public static readonly ArmyActionFailureFlags ExternalUnitOutOfCharge = ArmyActionFailureFlags.FromExtra(1UL << 6);

		public static readonly ArmyActionFailureFlags Impossible = ArmyActionFailureFlags.FromExtra(1UL << 8);

		public static readonly ArmyActionFailureFlags InCombat = ArmyActionFailureFlags.FromExtra(1UL << 9);

		public static readonly ArmyActionFailureFlags InvalidActionZoneRange = ArmyActionFailureFlags.FromExtra(1UL << 10);

		public static readonly ArmyActionFailureFlags InvalidTileNotVisible = ArmyActionFailureFlags.FromExtra(1UL << 11);

		public static readonly ArmyActionFailureFlags MovementTileNotBombardable = ArmyActionFailureFlags.FromExtra(1UL << 12);

		public static readonly ArmyActionFailureFlags NoValidTarget = ArmyActionFailureFlags.FromExtra(1UL << 13);

		public static readonly ArmyActionFailureFlags NotActionRelated = ArmyActionFailureFlags.FromExtra(1UL << 14);

		public static readonly ArmyActionFailureFlags NotFocusedUnitForActions = ArmyActionFailureFlags.FromExtra(1UL << 15);

		public static readonly ArmyActionFailureFlags OK = ArmyActionFailureFlags.FromExtra(1UL << 16);

		public static readonly ArmyActionFailureFlags Outer1 = ArmyActionFailureFlags.FromExtra(1UL << 17);

		public static readonly ArmyActionFailureFlags TargetNotVisible = ArmyActionFailureFlags.FromExtra(1UL << 19);

		public static readonly ArmyActionFailureFlags TargetTransformInvalid = ArmyActionFailureFlags.FromExtra(1UL << 20);

		public static readonly ArmyActionFailureFlags UnitIsAutomated = ArmyActionFailureFlags.FromExtra(1UL << 21);

		public static readonly ArmyActionFailureFlags WorldPositionNotVisible = ArmyActionFailureFlags.FromExtra(1UL << 22);

		public ArmyActionFailureFlags_Part1 FirstFailureFlags;

		public ArmyActionFailureFlags_Part2 SecondFailureFlags;

		public ulong Extra;

		public bool IsNone
		{
			get
			{
				return this.FirstFailureFlags == 0 && this.SecondFailureFlags == 0 && this.Extra == 0UL;
			}
		}

		public static ArmyActionFailureFlags FromExtra(ulong extra)
		{
			ArmyActionFailureFlags result = default(ArmyActionFailureFlags);
			result.Extra = extra;
			return result;
		}

		public bool HasFlag(ArmyActionFailureFlags flags)
		{
			return (this & flags) == flags;
		}

		public bool HasAny(ArmyActionFailureFlags flags)
		{
			return !(this & flags).IsNone;
		}

		public static implicit operator ArmyActionFailureFlags(ArmyActionFailureFlags_Part1 part1)
		{
			ArmyActionFailureFlags result = default(ArmyActionFailureFlags);
			result.FirstFailureFlags = part1;
			return result;
		}

		public static implicit operator ArmyActionFailureFlags(ArmyActionFailureFlags_Part2 part2)
		{
			ArmyActionFailureFlags result = default(ArmyActionFailureFlags);
			result.SecondFailureFlags = part2;
			return result;
		}

		public static ArmyActionFailureFlags operator |(ArmyActionFailureFlags left, ArmyActionFailureFlags right)
		{
			ArmyActionFailureFlags result;
			result.FirstFailureFlags = left.FirstFailureFlags | right.FirstFailureFlags;
			result.SecondFailureFlags = left.SecondFailureFlags | right.SecondFailureFlags;
			result.Extra = left.Extra | right.Extra;
			return result;
		}

		public static ArmyActionFailureFlags operator &(ArmyActionFailureFlags left, ArmyActionFailureFlags right)
		{
			ArmyActionFailureFlags result;
			result.FirstFailureFlags = left.FirstFailureFlags & right.FirstFailureFlags;
			result.SecondFailureFlags = left.SecondFailureFlags & right.SecondFailureFlags;
			result.Extra = left.Extra & right.Extra;
			return result;
		}

		public static ArmyActionFailureFlags operator ~(ArmyActionFailureFlags value)
		{
			ArmyActionFailureFlags result;
			result.FirstFailureFlags = ~value.FirstFailureFlags;
			result.SecondFailureFlags = ~value.SecondFailureFlags;
			result.Extra = ~value.Extra;
			return result;
		}

		public static bool operator ==(ArmyActionFailureFlags left, ArmyActionFailureFlags right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(ArmyActionFailureFlags left, ArmyActionFailureFlags right)
		{
			return !left.Equals(right);
		}

		public bool Equals(ArmyActionFailureFlags other)
		{
			return this.FirstFailureFlags == other.FirstFailureFlags && this.SecondFailureFlags == other.SecondFailureFlags && this.Extra == other.Extra;
		}

		public override bool Equals(object obj)
		{
			return obj is ArmyActionFailureFlags other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(this.FirstFailureFlags, this.SecondFailureFlags, this.Extra);
		}

		public override string ToString()
		{
			return this.FirstFailureFlags + ", " + this.SecondFailureFlags + ", " + this.Extra;
		}
	}
}
