// Stand-in for the game's data EraStarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EraStarDefinition : OdinDatatableElement
	{
		public struct Level
		{
			public bool UseCustomDelta;

			public int CustomDelta;
			public Cyrotor.Framework.DatatableElementReference DeltaRpnDefinitionReference;
		}

		public Cyrotor.Framework.DatatableElementReference BaseRpnDefinitionReference;
		public bool IsObsolete;
		public Level[] Levels;
		public FameRewardReference MaxFameReward;

		public Cyrotor.Framework.IDatatableElement DeedDefinition;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.EraPrerequisite EraPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.GameplayOrientation GameplayOrientation;
		public float GameplayOrientationFactor;
	}
}
