/*
 * Coordinates a diplomatic crisis screen made of three sub-panels: a grievances group, a selection
 * panel and a surrender panel. The two dialog panels receive the grievances group at post-load.
 * Each refresh works out which sub-panel is active: a surrender dialog hides the grievances,
 * otherwise the grievances show with an optional selection dialog over them. The panel reports its
 * preferred height to listeners and sets trade-road visibility on show and hide.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Windows;
namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel : UIPanel, IDiplomaticPanel
	{
		[SerializeField]
		private DiplomaticCrisisPanel_CrisisGroup grievancesGroup;

		[SerializeField]
		private DiplomaticCrisisPanel_SelectionPanel selectionPanel;

		[SerializeField]
		private DiplomaticCrisisPanel_SurrenderPanel surrenderPanel;

		private bool autoExpand;

		/// <summary>
		/// Follows the grievances group's preferred height while it is shown, otherwise the panel's
		/// own transform height.
		/// </summary>
		public float PreferredHeight
		{
			get
			{
				if (((UIAbstractShowable)grievancesGroup).Shown)
				{
					return grievancesGroup.PrefererredHeight;
				}
				return ((UIComponent)this).UITransform.Height;
			}
		}

		public event Action<float> PreferredHeightChanged;

		/// <summary>
		/// The grievances group is post-loaded first because the other two panels are handed it.
		/// </summary>
		public IEnumerator DoPostLoad()
		{
			grievancesGroup.PostLoad();
			selectionPanel.PostLoad(grievancesGroup);
			surrenderPanel.PostLoad(grievancesGroup);
			yield break;
		}

		/// <summary>
		/// Unloads in reverse post-load order, so the grievances group goes last.
		/// </summary>
		public void PreUnload()
		{
			surrenderPanel.PreUnload();
			selectionPanel.PreUnload();
			grievancesGroup.PreUnload();
		}

		/// <summary>
		/// Only a shown surrender panel can consume the exit input; otherwise false lets the caller
		/// handle it.
		/// </summary>
		public bool TryCatchExitInput()
		{
			if (((UIAbstractShowable)surrenderPanel).Shown && surrenderPanel.TryCatchExitInput())
			{
				return true;
			}
			return false;
		}

		public IEnumerator OnPresentationStarted()
		{
			yield break;
		}

		public void OnPresentationShuttingDown()
		{
		}

		public UIFailureFlags ComputeTabsFailures(ref DiplomaticRelationSummaryInfo relationSummary)
		{
			// WarSuccessor counts as peaceful here, but the next check excludes it from any flag.
			bool isPeaceful = relationSummary.CurrentState != DiplomaticStateType.War && relationSummary.CurrentState != DiplomaticStateType.Negotiation;
			bool isWarSuccessor = relationSummary.CurrentState == DiplomaticStateType.WarSuccessor;
			UIFailureFlags failureFlags = 0;
			// A relation with no grievance and no demand gets a flag. In War or Negotiation it
			// gets NoPointWarningFlags, in any other non-WarSuccessor state NoUsefulWayToWinFlags.
			if (!isWarSuccessor && !relationSummary.AnyGrievance && !relationSummary.AnyDemand)
			{
				if (!isPeaceful)
				{
					failureFlags |= UIFailureFlags.NoPointWarningFlags;
				}
				else
				{
					failureFlags |= UIFailureFlags.NoUsefulWayToWinFlags;
				}
			}
			return failureFlags;
		}

		public void Clear()
		{
			grievancesGroup.Clear();
			selectionPanel.Clear();
			surrenderPanel.Clear();
		}

		protected override void Load()
		{
			base.Load();
			grievancesGroup.HeightChanged += GrievancesGroup_HeightChanged;
		}

		protected override void Unload()
		{
			grievancesGroup.HeightChanged -= GrievancesGroup_HeightChanged;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Re-armed on each show. It is passed by reference into the grievances refresh, which
			// may change it.
			autoExpand = true;
			Cyrotor.Mercury.Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(DiplomaticScreen.DefaultTradeRoadDisplayType, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			Cyrotor.Mercury.Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.None);
			surrenderPanel.Hide(instant: false);
			grievancesGroup.Hide(instant: false);
		}

		protected override void Refresh()
		{
			grievancesGroup.Refresh(ref autoExpand);
			PreferredHeightChanged?.Invoke(PreferredHeight);
			bool isModalShown = false;
			// A surrender dialog takes precedence and hides both the grievances and the selection
			// panel. The tutorial is told the selection window closed on every path where it is
			// hidden.
			if (surrenderPanel.Refresh())
			{
				grievancesGroup.Hide(instant: false);
				isModalShown = true;
				surrenderPanel.Show(instant: false);
				selectionPanel.Hide(instant: false);
				Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyCrisisSelectionWindowClosed();
			}
			else
			{
				surrenderPanel.Hide(instant: false);
				grievancesGroup.Show(instant: false);
				if (selectionPanel.Refresh())
				{
					selectionPanel.Show(instant: false);
					Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyCrisisSelectionWindowOpened();
					isModalShown = true;
				}
				else
				{
					selectionPanel.Hide(instant: false);
					Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyCrisisSelectionWindowClosed();
				}
			}
			((UIComponent)grievancesGroup).UITransform.InteractiveSelf = !isModalShown;
			((Behaviour)((Component)grievancesGroup).GetComponentInChildren<WindowMouseCatcher>()).enabled = isModalShown;
		}

		private void GrievancesGroup_HeightChanged(float currentHeight)
		{
			// Forwarded only while shown, matching how PreferredHeight falls back to the panel's
			// own height.
			if (((UIAbstractShowable)grievancesGroup).Shown)
			{
				this.PreferredHeightChanged?.Invoke(currentHeight);
			}
		}

		/// <summary>
		/// The explicit interface members forward to the base UIPanel methods.
		/// </summary>
		void IDiplomaticPanel.Show(bool instant)
		{
			base.Show(instant);
		}

		void IDiplomaticPanel.Hide(bool instant)
		{
			base.Hide(instant);
		}

		void IDiplomaticPanel.RefreshNow()
		{
			base.RefreshNow();
		}
	}
}
