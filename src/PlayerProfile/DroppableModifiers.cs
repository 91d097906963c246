namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The kind of a droppable chest (and of the droppables it holds): the default chest or one of
	/// the event chests. The value is the chest type sent to the droppable service and the key of
	/// <see cref="IDroppableService.AvailableChestsByDroppableType"/>; the profile screen looks at
	/// types 0 to 2.
	/// </summary>
	public enum DroppableModifiers
	{
		/// <summary>
		/// No chest type, for example while nothing is picked to open.
		/// </summary>
		Unknown = -1,

		Default = 0,

		Event1 = 1,

		Event2 = 2
	}
}
