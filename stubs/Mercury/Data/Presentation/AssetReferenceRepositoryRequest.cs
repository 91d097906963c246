// Stand-in for the game's data AssetReferenceRepositoryRequest.
namespace Cyrotor.Mercury.Data.Presentation
{
	public struct AssetReferenceRepositoryRequest
	{
		public struct RequestContext
		{
			public int TileIndex;

			public Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.EventNameEnum EventName;

			public Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.RenderModeEnum RenderMode;

			public UnityEngine.Color Color0;

			public UnityEngine.Color Color1;

			public UnityEngine.Color Color2;

			public void SetCriteriaValue(int criteriaIndex, ref Cyrotor.StaticString value)
			{
			}
		}

		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.CapturePointType CapturePointType;
		public UnityEngine.Color Color;
		public RequestContext Context;
		public bool CriteriaIndexResolved;
		public Cyrotor.StaticString DatabaseName;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.DistrictState DistrictState;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.EntityType EntityType;
		public int Era;
		public Cyrotor.Mercury.Fx.HgFx.HgFxAnchorComponent.EventNameEnum EventName;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.FortificationLevel FortificationLevel;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.HealthStatus HealthStatus;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.IconTileFeedback IconTileFeedback;
		public int NumericalValue0;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.Pollution Pollution;
		public Cyrotor.Mercury.Data.Presentation.PresentationEntityLevelBuildEnums.TileFeedback TileFeedback;

		public void Clear()
		{
		}

		public void ResolveCriterion(Cyrotor.Mercury.Fx.AssetReferenceRepository arg0)
		{
		}

		public void SetCriteriaValue(object arg0, ref Cyrotor.StaticString arg1)
		{
		}

		public void WriteToAnchorData(ref Cyrotor.Mercury.Fx.HgFxAnchorData arg0)
		{
		}

		public static bool Equals(ref Cyrotor.Mercury.Data.Presentation.AssetReferenceRepositoryRequest left, ref Cyrotor.Mercury.Data.Presentation.AssetReferenceRepositoryRequest right)
		{
			return left.Equals(right);
		}

		public static Cyrotor.Mercury.Data.Presentation.AssetReferenceRepositoryRequest Create(ref Cyrotor.StaticString databaseName)
		{
			return new AssetReferenceRepositoryRequest { DatabaseName = databaseName };
		}
	}
}
