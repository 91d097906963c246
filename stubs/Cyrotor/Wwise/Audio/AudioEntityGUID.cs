// Stand-in for the audio layer's identifier of a registered sound-emitting entity.
namespace Cyrotor.Wwise.Audio
{
	public struct AudioEntityGUID : System.IEquatable<AudioEntityGUID>
	{
		public static readonly AudioEntityGUID Invalid = new AudioEntityGUID(0);

		private readonly ulong value;

		public AudioEntityGUID(ulong value)
		{
			this.value = value;
		}

		public ulong Value
		{
			get
			{
				return this.value;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.value != 0;
			}
		}

		public static bool operator ==(AudioEntityGUID left, AudioEntityGUID right)
		{
			return left.value == right.value;
		}

		public static bool operator !=(AudioEntityGUID left, AudioEntityGUID right)
		{
			return left.value != right.value;
		}

		public bool Equals(AudioEntityGUID other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is AudioEntityGUID other && this.value == other.value;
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
