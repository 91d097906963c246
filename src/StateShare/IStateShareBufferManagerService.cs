using Cyrotor.Framework;
using Cyrotor.Framework.StateShare;

namespace Cyrotor.Mercury.StateShare
{
	/// <summary>
	/// Holds the shared state that the game was started with (the startup buffer) and its header.
	/// Both are null when the game was not started from a shared state.
	/// </summary>
	public interface IStateShareBufferManagerService : IService
	{
		/// <summary>
		/// The header unpacked from the startup buffer, or null.
		/// </summary>
		StateShareHeader GetStateShareHeader();

		/// <summary>
		/// The startup buffer, or null.
		/// </summary>
		byte[] GetStartupBuffer();

		/// <summary>
		/// Forgets the startup buffer and its header, once the game they started is running.
		/// </summary>
		void ClearStartupData();
	}
}
