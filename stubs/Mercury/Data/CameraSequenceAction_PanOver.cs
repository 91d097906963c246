// Stand-in for the game's data CameraSequenceAction_PanOver.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_PanOver : Cyrotor.Mercury.Data.CameraSequenceAction
	{
		public enum PanFocus
		{
			None = 0,
			Capital = 1,
			BestCulture = 2,
			BestHappiness = 3,
			BestResearch = 4,
			BestInfluence = 5,
			BestGrowth = 6,
			LastColony = 7,
			BiggestArmy = 8,
			LastWonder = 9,
			NaturalWonder = 10,
			SpaceRaceProjectSite = 11,
			LastHolySite = 12,
			RivalCapital = 13,
			AlliedCapital = 14,
			RandomClaimedTerritory = 15,
		}

		public bool ActivateFadeFromBlack;
		public bool ActivateFadeToBlack;
		public float DampingDuration;
		public float Duration;
		public UnityEngine.Vector2 EndFocusPositionInScreen;
		public int FadeDuration;
		public Cyrotor.Mercury.Data.CameraSequenceAction_PanOver.PanFocus Focus;
		public UnityEngine.Vector2 StartFocusPositionInScreen;
		public float ZoomLevel;
	}
}
