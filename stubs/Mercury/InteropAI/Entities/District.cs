// Stand-in for the game AI's view of a district.
namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class District
	{
		public bool IsFortified;
	}
}
