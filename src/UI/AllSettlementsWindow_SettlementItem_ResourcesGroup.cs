/*
 * Resource list whose items sit in a 2D table. The slot cap is the table's FixedLinesCount times
 * maxNumberOfLines, e.g. 4 × 3 = 12, whatever the item width; the table loads before the base
 * list.
 */
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AllSettlementsWindow_SettlementItem_ResourcesGroup : SettlementResourcesList
	{
		[SerializeField]
		private int maxNumberOfLines = 3;
		[SerializeField]
		private UITable2D resourceItemTable = null;

		protected override UITransform ResourceItemsGroup { get { return this.resourceItemTable.UITransform; } }

		protected override void Load()
		{
			this.resourceItemTable.LoadIfNecessary();
			base.Load();
		}

		protected override int ComputeMaxNumberOfSlots(float itemWidth)
		{
			return this.resourceItemTable.FixedLinesCount * this.maxNumberOfLines;
		}
	}
}
