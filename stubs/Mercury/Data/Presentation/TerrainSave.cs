// Stand-in for the game's data TerrainSave.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class TerrainSave
	{
		public string name;
	}
}
