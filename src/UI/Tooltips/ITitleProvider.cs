/*
 * Exposes a single read-only title string for consumers to read.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITitleProvider
	{
		string Title { get; }
	}
}
