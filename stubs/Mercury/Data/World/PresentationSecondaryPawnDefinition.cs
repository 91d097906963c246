// Stand-in for the game's data PresentationSecondaryPawnDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationSecondaryPawnDefinition : PresentationPawnAbstractDefinition
	{
		public int SlotRestriction;
	}
}
