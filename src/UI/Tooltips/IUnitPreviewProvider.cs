/*
 * Exposes one read-only flag that tells whether the unit preview brick is shown.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IUnitPreviewProvider
	{
		bool ShowUnitPreviewBrick { get; }
	}
}
