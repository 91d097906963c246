// Stand-in for the game's data SubPawnDefinitionWithOffset: a secondary pawn of a pawn definition and where it stands.
namespace Cyrotor.Mercury.Data.World
{
	public struct SubPawnDefinitionWithOffset
	{
		public PresentationSecondaryPawnDefinition Definition;

		public UnityEngine.Vector3 Offset;
	}
}
