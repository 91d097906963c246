// Stand-in for the framework's authentication service.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Authentication
{
	public interface IAuthenticationHandle
	{
		NetworkIdentifier RemoteIdentifier { get; }

		void Revoke();
	}

	public delegate void AuthenticateToCallback(AuthenticationResult authenticationResult, IAuthenticationHandle authenticationHandle);

	public class AuthenticationSessionChangeEventArgs : EventArgs
	{
		public AuthenticationSessionChangeEventArgs(NetworkIdentifier remoteIdentifier, AuthenticationResult result)
		{
			this.RemoteIdentifier = remoteIdentifier;
			this.Result = result;
		}

		public NetworkIdentifier RemoteIdentifier { get; }

		public AuthenticationResult Result { get; }
	}

	public interface IAuthenticationService : IService
	{
		event EventHandler<AuthenticationSessionChangeEventArgs> AuthenticationSessionChange;

		void AuthenticateTo(NetworkIdentifier remoteIdentifier, AuthenticateToCallback callback);

		void TerminateAuthenticationSession(NetworkIdentifier remoteIdentifier);
	}
}
