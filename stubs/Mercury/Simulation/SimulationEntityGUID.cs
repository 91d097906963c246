// Stand-in for the game's simulation entity identifier.
namespace Cyrotor.Mercury.Simulation
{
	using System;

	public partial struct SimulationEntityGUID : IEquatable<SimulationEntityGUID>, IComparable<SimulationEntityGUID>
	{
		public static readonly SimulationEntityGUID Zero = new SimulationEntityGUID(0UL);

		private readonly ulong value;

		public SimulationEntityGUID(ulong value)
		{
			this.value = value;
		}

		public bool IsValid
		{
			get
			{
				return this.value != 0UL;
			}
		}

		public static implicit operator ulong(SimulationEntityGUID guid)
		{
			return guid.value;
		}

		public static implicit operator SimulationEntityGUID(ulong value)
		{
			return new SimulationEntityGUID(value);
		}

		public static bool operator ==(SimulationEntityGUID left, SimulationEntityGUID right)
		{
			return left.value == right.value;
		}

		public static bool operator !=(SimulationEntityGUID left, SimulationEntityGUID right)
		{
			return left.value != right.value;
		}

		public int CompareTo(SimulationEntityGUID other)
		{
			return this.value.CompareTo(other.value);
		}

		public bool Equals(SimulationEntityGUID other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is SimulationEntityGUID other && this.value == other.value;
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		public override string ToString()
		{
			return this.value.ToString();
		}
	}
}
