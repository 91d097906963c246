// Stand-in for the game AI's view of an army.
namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class Army
	{
		public int EmpireIndex;
	}
}
