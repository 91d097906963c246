// Stand-in for the game's data HgFxEnumMultiButtonProperty.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class HgFxEnumMultiButtonProperty
	{
	}
}
