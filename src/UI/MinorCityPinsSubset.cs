/*
 * Shows pins for captured settlements whose owner is not a major empire, which is the complement
 * of CityPinsSubset among captured settlements; all other behaviour comes from the base subset.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class MinorCityPinsSubset : AbstractSettlementPinsSubset
	{
		protected override bool IsDataRelevant(ref SettlementInfo settlementInfo)
		{
			if (settlementInfo.SettlementStatus != SettlementStatuses.Captured)
			{
				return false;
			}

			if (Cyrotor.Mercury.UI.Utils.GameUtils.IsMajorEmpire(settlementInfo.EmpireIndex))
			{
				return false;
			}
			return true;
		}
	}
}
