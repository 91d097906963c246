// Stand-in for the game's data AssetReferenceRepositoryRequest.
namespace Cyrotor.Mercury.Data.Presentation
{
	public struct AssetReferenceRepositoryRequest
	{
	}
}
