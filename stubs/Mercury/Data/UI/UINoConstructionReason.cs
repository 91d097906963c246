// Stand-in for the game's data UINoConstructionReason.
namespace Cyrotor.Mercury.Data.UI
{
	public class UINoConstructionReason
	{
	}
}
