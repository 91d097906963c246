// Stand-in for the framework's session member.
using System.Collections.Generic;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Session
{
	public class Member : Dictionary<string, string>
	{
		public Member(NetworkIdentifier networkIdentifier, UserCredentials userCredentials)
		{
			this.NetworkIdentifier = networkIdentifier;
			this.UserCredentials = userCredentials;
		}

		public NetworkIdentifier NetworkIdentifier { get; }

		public UserCredentials UserCredentials { get; set; }

		public Member LobbyMember
		{
			get
			{
				return this;
			}
		}

		public override string ToString()
		{
			return this.NetworkIdentifier.ToString();
		}
	}
}
