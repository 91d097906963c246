/*
 * Shows end-game statistics as per-empire graphs, with a droplist choosing the statistic and a row
 * of toggles choosing which empire is highlighted. PostLoad sizes the pooled child widgets and
 * wires the droplist, and PreUnload undoes that wiring; Bind and Unbind bracket each showing. A
 * droplist selection goes through SetStatisticsType, which reloads the graphs and frame. A toggle
 * switch goes through SetHighlightedEmpire, which updates the highlight, background and player
 * info. Both read the shared statistics snapshot and keep highlightedEmpire and statisticType as
 * the panel's current choice.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EndGameStatisticsPanel : UIPanel
	{
		/// <summary>
		/// Every EndGameStatisticType value except Invalid, in the order Enum.GetValues returns
		/// them; the droplist is bound to this array, so a droplist index maps straight back into
		/// it.
		/// </summary>
		private static readonly EndGameStatisticType[] AllStatistics;

		// UI elements
		[UnityEngine.SerializeField]
		private EndGameStatisticsPanel_PlayerInfo playerInfo;

		[UnityEngine.SerializeField]
		[UnityEngine.Header("Graphs")]
		private EndGameStatisticsPanel_Frame frame;

		[UnityEngine.SerializeField]
		private EndGameStatisticsPanel_Graphs graphs;

		[UnityEngine.SerializeField]
		private EndGameStatisticsPanel_GraphsBackground graphsBackground;

		[UnityEngine.SerializeField]
		private UITransform noDataGroup;

		[UnityEngine.SerializeField]
		[UnityEngine.Header("Selection")]
		private UITransform empireTogglesGroup;

		[UnityEngine.SerializeField]
		private EndGameStatisticsPanel_EmpireToggle empireToggleSample;

		[UnityEngine.SerializeField]
		private UIDropList statisticsDroplist;

		// Panel state variables
		private List<EndGameStatisticsPanel_EmpireToggle> allEmpireToggles = new List<EndGameStatisticsPanel_EmpireToggle>();

		/// <summary>
		/// Index of the highlighted empire, which also decides which toggle is on; -1 while
		/// unbound, so no toggle matches.
		/// </summary>
		private int highlightedEmpire = -1;

		/// <summary>
		/// Statistic currently graphed; Unbind sets it back to Invalid.
		/// </summary>
		private EndGameStatisticType statisticType;

		// Static constructor for AllStatistics
		static EndGameStatisticsPanel()
		{
			// Enum.GetValues returns the values sorted by underlying value; Invalid is removed
			// below so it never appears as a choice.
			List<EndGameStatisticType> statisticTypes = new List<EndGameStatisticType>((EndGameStatisticType[])Enum.GetValues(typeof(EndGameStatisticType)));
			statisticTypes.Remove(EndGameStatisticType.Invalid);
			EndGameStatisticsPanel.AllStatistics = statisticTypes.ToArray();
		}

		/// <summary>
		/// Runs after loading: pre-creates pooled toggles and graph pieces and binds the droplist
		/// to AllStatistics. BindEmpireToggles adds more toggles later if the game has more empires
		/// than reserved here.
		/// </summary>
		public void PostLoad()
		{
			this.ReserveEmpireToggles(10);
			this.statisticsDroplist.Configure(new UIDropList.BindItemDelegate(EndGameStatisticsPanel.BindStatisticsDroplistItem), new UIDropList.UnbindItemDelegate(EndGameStatisticsPanel.UnbindStatisticsDroplistItem));
			this.statisticsDroplist.Bind(EndGameStatisticsPanel.AllStatistics);
			this.statisticsDroplist.SelectionChange += this.StatisticsDroplist_SelectionChange;
			this.graphs.Reserve(10);
			this.graphsBackground.Reserve(7);
			this.frame.Reserve(10, 10);
		}

		/// <summary>
		/// Reverses the droplist wiring from PostLoad; the pooled widgets stay.
		/// </summary>
		public void PreUnload()
		{
			this.statisticsDroplist.SelectionChange -= this.StatisticsDroplist_SelectionChange;
			this.statisticsDroplist.Unbind();
		}

		/// <summary>
		/// Starts each showing on the local empire and the Fame statistic. Toggles are bound before
		/// their state is refreshed. SetStatisticsType runs before SetHighlightedEmpire because the
		/// latter reads what the former leaves: whether graph values are loaded, whether the
		/// background is visible, and the graph frame's abscissa maximum.
		/// </summary>
		public void Bind()
		{
			this.highlightedEmpire = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			this.statisticType = EndGameStatisticType.Fame;
			this.BindEmpireToggles();
			this.RefreshEmpireTogglesState();
			this.playerInfo.Bind();
			this.SetStatisticsType(this.statisticType, true);
			this.SetHighlightedEmpire(this.highlightedEmpire, true);
		}

		/// <summary>
		/// Clears graphs, frame and toggles and resets both choices to their unset values, -1 and
		/// Invalid.
		/// </summary>
		public void Unbind()
		{
			this.graphsBackground.Clear();
			this.frame.Clear();
			this.graphs.Hide(true);
			this.graphs.UnloadValues();
			this.playerInfo.Unbind();
			this.UnbindEmpireToggles();
			this.highlightedEmpire = -1;
			this.statisticType = EndGameStatisticType.Invalid;
		}

		/// <summary>
		/// Forwards the per-frame update to the graphs background.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.graphsBackground.SpecificUpdate();
		}

		/// <summary>
		/// The droplist hands each entry of AllStatistics back as object, so the cast recovers the
		/// statistic type to refresh the item with.
		/// </summary>
		private static void BindStatisticsDroplistItem(UITransform item, object entry)
		{
			item.GetComponent<EndGameStatisticsPanel_StatisticsDroplistItem>().Refresh((EndGameStatisticType)entry);
		}

		private static void UnbindStatisticsDroplistItem(UITransform item)
		{
		}

		/// <summary>
		/// Reloads the graphs for a statistic. Graphs are hidden first, then filled from the
		/// snapshot's per-empire statistics using the frame's ordinate tick count. When nothing
		/// loads, the no-data group replaces the background, the frame is cleared and no highlight
		/// is applied; otherwise the graphs are shown, the current empire is re-highlighted and the
		/// frame axes are refreshed from the graphs' GraphFrame.
		/// </summary>
		private void SetStatisticsType(EndGameStatisticType type, bool instant)
		{
			this.statisticType = type;
			this.statisticsDroplist.SelectEntry(type, true, true);
			this.graphs.Hide(true);
			bool graphsHaveValues = this.graphs.TryReloadGraphValues(Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics, type, this.frame.NumberOfOrdinatesTicks);
			this.noDataGroup.VisibleSelf = !graphsHaveValues;
			this.graphsBackground.UITransform.VisibleSelf = graphsHaveValues;
			if (!graphsHaveValues)
			{
				this.frame.Clear();
				return;
			}
			this.graphs.Show(instant);
			this.graphs.HighlightEmpire(this.highlightedEmpire);
			this.frame.Refresh(ref this.graphs.GraphFrame);
		}

		/// <summary>
		/// Precondition: empireIndex must be a valid index into both EmpireStatistics and
		/// MiscStatsPerEmpireIndex, which are read directly. The graph highlight is applied only if
		/// values are loaded, and the background only if the current statistic had data
		/// (SetStatisticsType made it visible), using AbscissaMax truncated to int.
		/// </summary>
		private void SetHighlightedEmpire(int empireIndex, bool instant)
		{
			this.highlightedEmpire = empireIndex;
			this.RefreshEmpireTogglesState();
			if (this.graphs.ValuesLoaded)
			{
				this.graphs.HighlightEmpire(empireIndex);
			}
			ref EmpireStatistics empireStatistics = ref Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[empireIndex];
			ref GameStatisticsSnapshot.MiscStats miscStats = ref Snapshots.GameStatisticsSnapshot.PresentationData.MiscStatsPerEmpireIndex[empireIndex];
			if (this.graphsBackground.UITransform.VisibleSelf)
			{
				this.graphsBackground.Refresh(ref empireStatistics, (int)this.graphs.GraphFrame.AbscissaMax, instant);
			}
			this.playerInfo.Refresh(ref empireStatistics, ref miscStats, empireIndex);
			// Hiding instantly and showing again makes the refreshed player info appear anew,
			// animated unless instant.
			this.playerInfo.Hide(true);
			this.playerInfo.Show(instant);
		}

		/// <summary>
		/// Grows the toggle pool to at least numberOfEmpires and returns the pool size; it never
		/// shrinks. With 10 toggles, 12 empires creates children up to 12 and returns 12, while 6
		/// empires returns 10 with nothing created.
		/// </summary>
		private int ReserveEmpireToggles(int numberOfEmpires)
		{
			int count = this.allEmpireToggles.Count;
			if (numberOfEmpires > count)
			{
				this.empireTogglesGroup.ReserveChildren(numberOfEmpires, this.empireToggleSample.transform, "Item");
				// Refills the list from the group's children so it includes the new toggles.
				this.empireTogglesGroup.GetComponentsInChildren<EndGameStatisticsPanel_EmpireToggle>(this.allEmpireToggles);
				count = numberOfEmpires;
			}
			return count;
		}

		/// <summary>
		/// Toggle i is bound to empire index i and shown, and leftover pooled toggles are hidden.
		/// With 6 empires and 10 toggles, toggles 0 to 5 are shown and 6 to 9 hidden.
		/// </summary>
		private void BindEmpireToggles()
		{
			int numberOfEmpires = Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics.Length;
			int numberOfToggles = this.ReserveEmpireToggles(numberOfEmpires);
			int i;
			for (i = 0; i < numberOfEmpires; i++)
			{
				EndGameStatisticsPanel_EmpireToggle empireToggle = this.allEmpireToggles[i];
				empireToggle.Bind(i);
				empireToggle.SwitchOn += this.EmpireToggle_SwitchOn;
				empireToggle.UITransform.VisibleSelf = true;
			}
			while (i < numberOfToggles)
			{
				this.allEmpireToggles[i].UITransform.VisibleSelf = false;
				i++;
			}
		}

		/// <summary>
		/// Toggles with a negative EmpireIndex are treated as never bound: they are only hidden,
		/// with no handler removed.
		/// </summary>
		private void UnbindEmpireToggles()
		{
			int count = this.allEmpireToggles.Count;
			for (int i = 0; i < count; i++)
			{
				EndGameStatisticsPanel_EmpireToggle empireToggle = this.allEmpireToggles[i];
				if (empireToggle.EmpireIndex >= 0)
				{
					empireToggle.SwitchOn -= this.EmpireToggle_SwitchOn;
					empireToggle.Unbind();
				}
				empireToggle.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// A toggle's position equals its empire index (see BindEmpireToggles), so only the toggle
		/// at highlightedEmpire is switched on; with -1 all are off.
		/// </summary>
		private void RefreshEmpireTogglesState()
		{
			int count = this.allEmpireToggles.Count;
			for (int i = 0; i < count; i++)
			{
				this.allEmpireToggles[i].SetState(i == this.highlightedEmpire);
			}
		}

		/// <summary>
		/// The index is a position in AllStatistics, which the droplist was bound to; a user change
		/// of statistic is animated rather than instant.
		/// </summary>
		private void StatisticsDroplist_SelectionChange(IUIDropList droplist, int index)
		{
			this.SetStatisticsType(EndGameStatisticsPanel.AllStatistics[index], false);
		}

		/// <summary>
		/// A toggle being switched on makes its empire the highlighted one, animated.
		/// </summary>
		private void EmpireToggle_SwitchOn(int empireIndex)
		{
			this.SetHighlightedEmpire(empireIndex, false);
		}
	}
}
