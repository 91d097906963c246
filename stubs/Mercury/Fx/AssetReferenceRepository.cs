// Stand-in for the game's effects AssetReferenceRepository.
namespace Cyrotor.Mercury.Fx
{
	public class AssetReferenceRepository
	{
		public bool GetAsset(ref Cyrotor.Mercury.Data.Presentation.AssetReferenceRepositoryRequest arg0, ref Cyrotor.Mercury.Data.Presentation.TileFeedbackDefinition arg1)
		{
			return default;
		}

		public static Cyrotor.Mercury.Fx.AssetReferenceRepository Instance()
		{
			return default;
		}

		public void GetGuid(ref Cyrotor.Mercury.Data.Presentation.AssetReferenceRepositoryRequest arg0, ref Cyrotor.Framework.Guid arg1)
		{
		}
	}
}
