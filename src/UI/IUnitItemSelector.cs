/*
 * Selects or unselects a single unit toggle item.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IUnitItemSelector
	{
		void SelectUnitItem(UnitItem_Toggle unitItem);

		void UnselectUnitItem(UnitItem_Toggle unitItem);
	}
}
