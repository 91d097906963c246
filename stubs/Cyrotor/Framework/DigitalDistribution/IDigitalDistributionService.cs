// Stand-in for the framework's digital distribution service and client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework.DigitalDistribution
{
	[Serializable]
	public struct UserIdentifier : IEquatable<UserIdentifier>
	{
		public UserIdentifier(ulong value)
		{
			this.Value = value;
		}

		public ulong Value { get; }

		public static explicit operator ulong(UserIdentifier identifier)
		{
			return identifier.Value;
		}

		public static bool operator ==(UserIdentifier left, UserIdentifier right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(UserIdentifier left, UserIdentifier right)
		{
			return left.Value != right.Value;
		}

		public bool Equals(UserIdentifier other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is UserIdentifier other && this.Equals(other);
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

	public class BlackList
	{
		public static readonly BlackList Shared = new BlackList();

		private readonly List<UserCredentials> users = new List<UserCredentials>();

		public bool Contains(UserCredentials userCredentials)
		{
			return userCredentials != null && this.users.Exists(user => user.UserName == userCredentials.UserName);
		}

		public void Add(UserCredentials userCredentials)
		{
			if (userCredentials != null && !this.Contains(userCredentials))
			{
				this.users.Add(userCredentials);
			}
		}

		public void Remove(UserCredentials userCredentials)
		{
			if (userCredentials != null)
			{
				this.users.RemoveAll(user => user.UserName == userCredentials.UserName);
			}
		}

		public IEnumerable<UserCredentials> Enumerate()
		{
			return this.users;
		}
	}

	public interface IDigitalDistributionService : IService
	{
		BlackList BlackList
		{
			get
			{
				return BlackList.Shared;
			}
		}

		bool IsOverlayVisible
		{
			get
			{
				return false;
			}
		}

		DigitalPlatform GetDigitalPlatform();

		UserIdentifier GetUserIdentifier()
		{
			return new UserIdentifier(0UL);
		}

		DateTime ConvertUTCToClientDateTime(DateTime utc)
		{
			return utc.ToLocalTime();
		}
	}

	public interface IDigitalDistributionClient
	{
		DigitalPlatform GetDigitalPlatform();
	}
}
