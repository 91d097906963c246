/*
 * Exposes a net value that is already formatted as a string, read-only.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface INetProvider
	{
		string FormattedNet { get; }
	}
}
