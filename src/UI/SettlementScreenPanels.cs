/*
 * Names the settlement screen panels; Count comes last with value seven, the number of panels
 * before it.
 */
namespace Cyrotor.Mercury.UI
{
	public enum SettlementScreenPanels
	{
		Header,
		EvolveToCity,
		ForeignOwner,
		ConstructionQueue,
		AvailableConstructions,
		CompletedConstructibles,
		Debug,
		Count
	}
}
