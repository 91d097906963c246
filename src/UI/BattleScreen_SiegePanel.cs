/*
 * Hosts the defender and besieger groups of the battle screen during a siege. CanBeShown decides
 * whether the panel applies. Refresh looks up the siege info through the battle's siege index,
 * orders the two groups, refreshes both, and resizes the panel while it is shown; showing the
 * panel also resizes it. DoPostLoad and PreUnload forward to the defender group, then the besieger
 * group.
 */
using System.Collections;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_SiegePanel : UIShowable
	{
		[SerializeField]
		private BattleScreen_DefenderGroup defenderGroup;
		[SerializeField]
		private BattleScreen_BesiegerGroup besiegerGroup;

		/// <summary>
		/// Returns false unless the battle is sieging, has a non-negative siege index, and the
		/// defender's contender has a settlement participant with a valid GUID.
		/// </summary>
		public static bool CanBeShown(PresentationBattle presentationBattle)
		{
			// Get out of here if it's not a relevant state
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.Sieging)
			{
				return false;
			}
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				return false;
			}

			ref SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];
			ParticipantInfo besiegerParticipantInfo = default(ParticipantInfo);
			int defenderContenderIndex = presentationBattle.GetContenderIndex(siegeInfo.DefenderEmpireIndex);
			PresentationBattleContender defenderContender = presentationBattle.Contenders.Data[defenderContenderIndex];
			int besiegerContenderIndex = presentationBattle.GetContenderIndex(siegeInfo.BesiegerEmpireIndex);
			PresentationBattleContender besiegerContender = presentationBattle.Contenders.Data[besiegerContenderIndex];

			// The panel is shown only when the defender contender has a settlement participant
			// with a valid GUID.
			if (defenderContender.TryGetParticipantType(ParticipantType.Settlement, out besiegerParticipantInfo) == false
			 || besiegerParticipantInfo.ParticipantGUID.IsValid == false)
			{
				return false;
			}

			return true;
		}

		public IEnumerator DoPostLoad()
		{
			yield return defenderGroup.DoPostLoad();
			yield return besiegerGroup.DoPostLoad();

		}

		public void PreUnload()
		{
			defenderGroup.PreUnload();
			besiegerGroup.PreUnload();
		}

		/// <summary>
		/// Expects a valid siege index, which CanBeShown checks beforehand.
		/// </summary>
		public void Refresh(PresentationBattle presentationBattle)
		{
			ref SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];
			SetGroupsPosition(presentationBattle, ref siegeInfo);
			defenderGroup.Refresh(presentationBattle, ref siegeInfo);
			besiegerGroup.Refresh(presentationBattle, ref siegeInfo);
			// While the panel is hidden, the height is left to OnBeginShow.
			if (this.Shown)
				AdjustHeight();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			AdjustHeight();
		}

		/// <summary>
		/// Places the defender group first when the left side's leading empire is the defender, and
		/// the besieger group first otherwise. The local variables hold the first and last
		/// siblings, not the roles.
		/// </summary>
		private void SetGroupsPosition(PresentationBattle presentationBattle, ref SiegeInfo siegeInfo)
		{
			BattleGroupRoleType leftSideRole = presentationBattle.GetLeftSideRole();
			int roleLeaderEmpireIndex = presentationBattle.GetRoleLeaderEmpireIndex(leftSideRole);
			Transform defenderGroupTransform = null;
			Transform besiegerGroupTransform = null;

			if (roleLeaderEmpireIndex == siegeInfo.DefenderEmpireIndex)
			{
				defenderGroupTransform = defenderGroup.transform;
				besiegerGroupTransform = besiegerGroup.transform;
			}
			else
			{
				defenderGroupTransform = besiegerGroup.transform;
				besiegerGroupTransform = defenderGroup.transform;
			}
			defenderGroupTransform.SetAsFirstSibling();
			besiegerGroupTransform.SetAsLastSibling();
		}

		private void AdjustHeight()
		{
			// Takes the larger group height. The besieger group gives zero when it has no siege
			// unit.
			this.UITransform.Height = Mathf.Max(defenderGroup.MinimumHeight, besiegerGroup.MinimumHeight);
		}
	}
}
