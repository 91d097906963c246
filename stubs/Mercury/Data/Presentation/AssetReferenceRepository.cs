// Stand-in for the game's data AssetReferenceRepository: the presentation's view of the effects system's repository.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class AssetReferenceRepository : Cyrotor.Mercury.Fx.AssetReferenceRepository
	{
		public static new AssetReferenceRepository Instance()
		{
			return (AssetReferenceRepository)Cyrotor.Mercury.Fx.AssetReferenceRepository.Instance();
		}
	}
}
