// Stand-in for the terrain renderer's trade road look settings; they hold what is set, a blank one a plain style for each criterion.
namespace Cyrotor.Mercury.Terrain
{
	public class TradeRoadSettings : UnityEngine.ScriptableObject
	{
		[System.Serializable]
		public struct TradeRoadStyle
		{
			public enum StyleCriteria
			{
				PlayerExported = 0,
				Destroyed = 1,
				Idle = 2,
				Available = 3,
				Reached = 4,
			}

			public StyleCriteria Criteria;

			public WorldSpaceLineRenderer.Style LineStyle;
		}

		public static Cyrotor.Framework.Guid InstanceGuid = new Cyrotor.Framework.Guid("5a1f0c3e9b7d4e2a8c6b0d1e2f3a4b5c");

		public float Curve;
		public int CurveSubdivision;
		public float ShowAnimationDuration;
		public float HideAnimationDuration;
		public int RevisionIndex;
		public TradeRoadStyle[] Styles = System.Array.ConvertAll((TradeRoadStyle.StyleCriteria[])System.Enum.GetValues(typeof(TradeRoadStyle.StyleCriteria)), criteria => new TradeRoadStyle { Criteria = criteria });

		public bool DependenciesResolved()
		{
			return true;
		}

		public TradeRoadStyle[] GetStyles()
		{
			return this.Styles;
		}
	}
}
