// Stand-in for the game's data DiplomaticScoreModifierEntry.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticScoreModifierEntry
	{
		public Cyrotor.Mercury.Data.AI.Archetype Archetype;
		public float Impact;
		public bool IsSuperiorityModifier;
		public Cyrotor.StaticString LogName;
		public DiplomaticScoreModifierType ModifierType;
		public int ScoreModifier;
	}
}
