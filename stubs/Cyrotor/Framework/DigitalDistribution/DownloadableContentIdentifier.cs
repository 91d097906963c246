// Stand-in for the framework's downloadable content identifier.
using System;

namespace Cyrotor.Framework.DigitalDistribution
{
	[Serializable]
	public struct DownloadableContentIdentifier : IEquatable<DownloadableContentIdentifier>
	{
		public static readonly DownloadableContentIdentifier Zero = default(DownloadableContentIdentifier);

		public DownloadableContentIdentifier(ulong value)
		{
			this.Value = value;
		}

		public ulong Value { get; }

		public static bool operator ==(DownloadableContentIdentifier left, DownloadableContentIdentifier right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(DownloadableContentIdentifier left, DownloadableContentIdentifier right)
		{
			return left.Value != right.Value;
		}

		public bool Equals(DownloadableContentIdentifier other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is DownloadableContentIdentifier other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
