/*
 * Read-only view of one surrender term: demand index, gain type, territory index, war cost and
 * inclusion, plus a method to set its sibling order.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
	public interface ISurrenderTermItem
	{
		int DemandIndex { get; }

		DemandGainType DemandGainType { get; }

		int TerritoryIndex { get; }

		FixedPoint WarCost { get; }

		bool IsIncluded { get; }

		void SetSiblingIndex(int index);
	}
}
