namespace Cyrotor.Mercury
{
	/// <summary>
	/// The battle cheats and debug switches of a tester's build, toggled from the battle debug
	/// window (see <see cref="BattleDebug"/>).
	/// </summary>
	public enum BattleCheatType
	{
		/// <summary>
		/// The local player may end the deployment phase at any time.
		/// </summary>
		CanAlwaysEndDeployment,

		/// <summary>
		/// The local player may give orders to the opponent's units.
		/// </summary>
		ControlOpponentUnits,

		/// <summary>
		/// Passing the turn as the current empire skips the other empires' rounds.
		/// </summary>
		CurrentEmpirePassTurnSkipsOthers,

		/// <summary>
		/// The local player may end the turn in any battle state.
		/// </summary>
		EndTurn,

		IgnoreCoreAbilities,

		UnitHasNoMaxMove,

		/// <summary>
		/// Keeps the choreographies once they are over, to inspect them.
		/// </summary>
		KeepPresentationChoreographies,

		DebugFights,

		DebugFormations,

		DebugPathFinding,

		DebugPresentationFightSequences,

		DebugPresentationUnitsSpeed,

		/// <summary>
		/// Draws the lines from the pawns to their targets and paths.
		/// </summary>
		ShowLinesFromPawns
	}
}
