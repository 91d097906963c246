// Stand-in for the game's request of an order posted to the sandbox.
namespace Cyrotor.Mercury.Sandbox
{
	public class PostOrderRequest
	{
	}
}
