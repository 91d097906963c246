/*
 * Exposes a territory as a read-only integer index for consumers to read.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITerritoryIndexProvider
	{
		int TerritoryIndex { get; }
	}
}
