// Stand-in for the framework's application version.
using System;

namespace Cyrotor.Framework
{
	[Serializable]
	public struct Version : IEquatable<Version>
	{
		public Version(int major, int minor, int revision, Accessibility accessibility, int serializationToleranceLevel = 0)
		{
			this.Major = major;
			this.Minor = minor;
			this.Revision = revision;
			this.Accessibility = accessibility;
			this.SerializationToleranceLevel = serializationToleranceLevel;
		}

		public Version(long value)
		{
			this.Major = (int)(value >> 40);
			this.Minor = (int)((value >> 24) & 0xFFFF);
			this.Revision = (int)(value & 0xFFFFFF);
			this.Accessibility = Accessibility.Release;
			this.SerializationToleranceLevel = 0;
		}

		public int Major { get; }

		public int Minor { get; }

		public int Revision { get; }

		public Accessibility Accessibility { get; }

		public int SerializationToleranceLevel { get; }

		public long ToLong()
		{
			return ((long)this.Major << 40) | ((long)(this.Minor & 0xFFFF) << 24) | (long)(this.Revision & 0xFFFFFF);
		}

		public bool Equals(Version other)
		{
			return this.Major == other.Major && this.Minor == other.Minor && this.Revision == other.Revision && this.Accessibility == other.Accessibility;
		}

		public override bool Equals(object obj)
		{
			return obj is Version other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.ToLong().GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}.{2} ({3})", this.Major, this.Minor, this.Revision, this.Accessibility);
		}

		public string ToString(string format)
		{
			return string.Format(format, this.Major, this.Minor, this.Revision, this.SerializationToleranceLevel, this.Accessibility, this.Revision);
		}
	}

	public enum Accessibility
	{
		Debug,
		DevelopersOnly,
		StudioInternal,
		Internal,
		Experimental,
		ExperimentalDevelopment,
		EnabledForPlayer,
		Alpha,
		Beta,
		Preview,
		Demo,
		Public,
		Release,
		Console,
		IntegrationTestOnly,
		EnabledForAllInLocal
	}

	[Serializable]
	public struct ApplicationIdentifier : IEquatable<ApplicationIdentifier>
	{
		public ApplicationIdentifier(int value)
		{
			this.Value = value;
		}

		public int Value { get; }

		public bool Equals(ApplicationIdentifier other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ApplicationIdentifier other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.Value;
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
