// Stand-in for the game's data AirUnitSoundPackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class AirUnitSoundPackDefinition : Cyrotor.Mercury.Data.World.UnitSoundPackDefinition
	{
		public Cyrotor.Wwise.Audio.AudioEventHandleReference ApparitionEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AttackerLandingEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AttackerTakeOffEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference DestructionEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference DiveEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference ExtractionEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference FallEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference PatrolEnterLoopEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference PatrolLandingEventReference;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference PatrolTakeOffEventReference;
	}
}
