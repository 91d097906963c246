// Stand-in for the game's data DiplomaticScoreModifierEntry.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticScoreModifierEntry
	{
		public Cyrotor.Mercury.Data.AI.Archetype Archetype;
		public float Impact;
		public bool IsSuperiorityModifier;
		public Cyrotor.Mercury.Data.AI.LogNames LogName;
		public DiplomaticScoreModifierType ModifierType;
		public Cyrotor.Mercury.Data.AI.DiplomaticScoreModifier ScoreModifier;
	}
}
