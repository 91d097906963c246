/*
 * Contract for an appendix of a UnitItem2: load when needed, bind, unbind, and take its tooltip
 * anchor from the item.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public interface IUnitItemAppendix
	{
		UITransform UITransform { get; }

		void LoadIfNecessary();

		void Bind(UnitItem2 unitItem);

		void Unbind();

		void SetTooltipAnchorFromUnitItem(UITransform anchor);
	}
}
