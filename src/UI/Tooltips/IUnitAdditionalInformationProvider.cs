/*
 * Exposes one read-only flag that tells whether the unit is at sea.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IUnitAdditionalInformationProvider
	{
		bool UnitAtSea { get; }
	}
}
