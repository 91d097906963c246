/*
 * Shows the two sides of the battle breakdown next to each other, with the right one created at
 * run time as a copy of the left. Refresh gives each side the attacker or defender group according
 * to the left side's role.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;
using H = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class BattleAftermathScreen_Breakdown : UIShowable
	{
		#region Fields

		[SerializeField] private BattleAftermathScreen_BreakdownSide leftSide;
		[System.NonSerialized] private BattleAftermathScreen_BreakdownSide rightSide;

		#endregion

		#region Methods

		public IEnumerator DoPostLoad()
		{
			// The copy is made only once, placed under the same transform and moved last so that
			// it comes after the left side.
			if (this.rightSide == null)
			{
				this.rightSide = this.UITransform.InstantiateChild(this.leftSide.transform, "_RightSide").GetComponent<BattleAftermathScreen_BreakdownSide>();
				this.rightSide.transform.SetAsLastSibling();
			}

			yield return this.leftSide.DoPostLoad();
			yield return this.rightSide.DoPostLoad();
		}

		public void PreUnload()
		{
			this.leftSide.PreUnload();
			this.rightSide?.PreUnload();
		}

		public void Refresh(ref BattleAftermathInfo aftermathInfo)
		{
			BattleGroupRoleType leftSideRole = Cyrotor.Mercury.UI.Utils.GameUtils.MilitaryForce.GetLeftSideRole(ref aftermathInfo);

			switch (leftSideRole)
			{
			case BattleGroupRoleType.Attacker:
				this.leftSide.Refresh(ref aftermathInfo.Attacker);
				this.rightSide.Refresh(ref aftermathInfo.Defender);
				break;
			case BattleGroupRoleType.Defender:
				this.leftSide.Refresh(ref aftermathInfo.Defender);
				this.rightSide.Refresh(ref aftermathInfo.Attacker);
				break;
			// Only Attacker and Defender are drawn; any other role leaves both sides unchanged and
			// logs an error.
			default:
				Cyrotor.Diagnostics.LogError($"Unknown BattleGroupRoleType '{leftSideRole}'");
				break;
			}
		}

		#endregion
	}
}
