// Stand-in for the game's data SharedStateEventDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SharedStateEventDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public string Title;

		public enum Category
		{
			None = 0,
			Treaty = 1,
			Memory = 2,
			Challenge = 3,
			Archaeology = 4,
		}
	}
}
