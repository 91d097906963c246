/*
 * Exposes a tile as a read-only integer index for consumers to read.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITileIndexProvider
	{
		int TileIndex { get; }
	}
}
