// Stand-in for the terrain effects' AssetReferenceRepository: the terrain's view of the effects system's repository.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public class AssetReferenceRepository : Cyrotor.Mercury.Data.Presentation.AssetReferenceRepository
	{
		public static new AssetReferenceRepository Instance()
		{
			return (AssetReferenceRepository)Cyrotor.Mercury.Fx.AssetReferenceRepository.Instance();
		}
	}
}
