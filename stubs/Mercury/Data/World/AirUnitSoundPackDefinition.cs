// Stand-in for the game's data AirUnitSoundPackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class AirUnitSoundPackDefinition : Cyrotor.Mercury.Data.World.UnitSoundPackDefinition
	{
		public dynamic ApparitionEventReference;
		public dynamic AttackerLandingEventReference;
		public dynamic AttackerTakeOffEventReference;
		public dynamic DestructionEventReference;
		public dynamic DiveEventReference;
		public dynamic ExtractionEventReference;
		public dynamic FallEventReference;
		public dynamic PatrolEnterLoopEventReference;
		public dynamic PatrolLandingEventReference;
		public dynamic PatrolTakeOffEventReference;
	}
}
