// Stand-in for the game's data HgFxEnumMultiButtonPropertyAttribute.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class HgFxEnumMultiButtonPropertyAttribute : System.Attribute
	{
	}
}
