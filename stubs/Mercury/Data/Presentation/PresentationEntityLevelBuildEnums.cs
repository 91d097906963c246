// Stand-in for the game's data PresentationEntityLevelBuildEnums.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class PresentationEntityLevelBuildEnums
	{
	}
}
