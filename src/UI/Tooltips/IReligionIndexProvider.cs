/*
 * Exposes a religion as a read-only integer index for consumers to read.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IReligionIndexProvider
	{
		int ReligionIndex { get; }
	}
}
