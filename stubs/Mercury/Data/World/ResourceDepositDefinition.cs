// Stand-in for the game's data ResourceDepositDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class ResourceDepositDefinition
	{
	}
}
