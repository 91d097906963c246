// Stand-in for the game's terrain renderer TradeRoadSettings.
namespace Cyrotor.Mercury.Terrain
{
	public class TradeRoadSettings
	{
		public class TradeRoadStyle
		{
			public StyleCriteria Criteria;

			public struct StyleCriteria
			{
			}
		}

		public dynamic Curve;
		public dynamic CurveSubdivision;
		public dynamic HideAnimationDuration;
		public int RevisionIndex;
		public bool ShowAnimationDuration;
		public static Cyrotor.Framework.Guid InstanceGuid;

		public bool DependenciesResolved()
		{
			return default;
		}

		public Cyrotor.Mercury.Terrain.TradeRoadSettings.TradeRoadStyle[] GetStyles()
		{
			return default;
		}
	}
}
