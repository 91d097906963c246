/*
 * Title-and-description tooltip data that also carries a settlement GUID, which Clear resets to
 * zero along with the inherited text.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DetailItemTooltipTarget : TitleAndDescription, ISettlementGUIDProvider
	{
		public SimulationEntityGUID SettlementGUID { get; set; }

		public override void Clear()
		{
			this.SettlementGUID = SimulationEntityGUID.Zero;
			base.Clear();
		}
	}
}
