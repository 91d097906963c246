using Cyrotor.Framework;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// Grants droppable chests while playing: a chest can be unlocked at most once every
	/// <see cref="MaxNumberOfTurnToUnlockDroppable"/> turns.
	/// </summary>
	public interface IChestService : IService
	{
		/// <summary>
		/// The number of turns it takes to earn the next chest; 0 or less when there is none to earn.
		/// </summary>
		int MaxNumberOfTurnToUnlockDroppable { get; }

		/// <summary>
		/// Unlocks a chest for the player, earned at the given turn.
		/// </summary>
		void UnlockChest(int turn);
	}
}
