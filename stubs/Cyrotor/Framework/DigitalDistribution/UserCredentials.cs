// Stand-in for the framework's user credentials: platform, user identifier and name.
using System;
using System.Globalization;

namespace Cyrotor.Framework.DigitalDistribution
{
	[Serializable]
	public class UserCredentials
	{
		public static readonly UserCredentials Undefined = new UserCredentials(DigitalPlatform.None, new UserIdentifier(0UL), string.Empty);

		public UserCredentials(string userName) : this(DigitalPlatform.None, new UserIdentifier(0UL), userName)
		{
		}

		public UserCredentials(DigitalPlatform digitalPlatform, UserIdentifier userIdentifier, string userName)
		{
			this.DigitalPlatform = digitalPlatform;
			this.UserIdentifier = userIdentifier;
			this.UserName = userName;
		}

		public DigitalPlatform DigitalPlatform { get; }

		public UserIdentifier UserIdentifier { get; }

		public string UserName { get; }

		public static bool TryParse(string text, ref UserCredentials userCredentials)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			string[] parts = text.Split(new[] { ':' }, 3);
			if (parts.Length < 2 || !Enum.TryParse(parts[0], true, out DigitalPlatform platform) || !ulong.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out ulong identifier))
			{
				return false;
			}
			userCredentials = new UserCredentials(platform, new UserIdentifier(identifier), parts.Length > 2 ? parts[2] : string.Empty);
			return true;
		}

		public override string ToString()
		{
			return this.DigitalPlatform + ":" + this.UserIdentifier.Value.ToString(CultureInfo.InvariantCulture) + ":" + this.UserName;
		}
	}
}
