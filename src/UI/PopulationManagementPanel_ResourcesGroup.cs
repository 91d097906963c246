/*
 * Lays settlement resources out in a one-dimensional table and works out how many fixed-width
 * slots fit across it.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Layouts;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel_ResourcesGroup : SettlementResourcesList
	{
		[SerializeField]
		private UITable1D table = null;

		// - Header
		protected override UITransform ResourceItemsGroup
		{
			get
			{
				return this.table.UITransform;
			}
		}


		protected override void Load()
		{
			this.table.LoadIfNecessary();

			base.Load();
		}

		protected override int ComputeMaxNumberOfSlots(float itemWidth)
		{
			float margin = this.table.Margin;
			float spacing = this.table.Spacing;
			// n items fit when n widths plus (n-1) spacings fit inside the margins. With width
			// 200, margin 10, spacing 5 and item width 40: 185/45 truncates to 4.
			return (int)((this.table.UITransform.Width - 2 * margin + spacing) / (itemWidth + spacing));
		}
	}
}
