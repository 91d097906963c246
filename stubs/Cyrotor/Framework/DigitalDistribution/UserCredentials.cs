// Stand-in for the framework's user credentials.
namespace Cyrotor.Framework.DigitalDistribution
{
	public class UserCredentials
	{
		public UserCredentials(string userName)
		{
			this.UserName = userName;
		}

		public string UserName { get; }

		public override string ToString()
		{
			return this.UserName ?? string.Empty;
		}
	}
}
