// Stand-in for the terrain editor's contract of an undoable edition command.
namespace Cyrotor.Mercury.Terrain.Edition
{
	public interface ITerrainEditionCommand
	{
		void Execute();

		void Undo();
	}
}
