/*
 * Tracks the local empire's armies whose presentation unit has a pawn moving, and uses that list
 * to decide whether the end-turn window carries this override. Each UpdateRegistration call first
 * drops tracked armies that stopped or lost their presentation. It then adds newly moving ones,
 * rewrites the tooltip from the resulting count, and registers the override when the count is
 * above zero or unregisters it otherwise. Load sets the fixed flags and priority, while Activate
 * and Unload do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Audio;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Tooltips;
using UI = UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class ArmyMovingEndTurnOverride : IEndTurnOverride
	{
		#region Inspector fields
		[SerializeField]
		private UITexture icon = UITexture.None;
		[SerializeField]
		private AudioProfile audioProfile;
		#endregion

		#region Private fields
		/// <summary>
		/// Holds GUIDs only; the presentation army is looked up again on every pass, so an army
		/// whose presentation disappears is dropped rather than kept as a stale reference.
		/// </summary>
		private List<SimulationEntityGUID> trackedArmies = new List<SimulationEntityGUID>();

		[NonSerialized] // Not needed, just to make it clear
		private bool isRegistered;
		#endregion

		#region IEndTurnOverride
		public bool IsRegistered => this.isRegistered;

		public virtual AudioProfile AudioProfile => this.audioProfile;

		public virtual UITexture Icon => this.icon;

		public bool Ignorable { get; private set; }

		public bool Interactable { get; private set; }

		public bool AutoActivate => false;

		public int Priority { get; private set; }

		public string Tooltip { get; private set; }

		public void Load()
		{
			this.Ignorable = false;
			this.Interactable = false;
			this.Priority = EndTurnWindow.OverridePriorities.ArmyMoving;
		}
		public void Unload()
		{
		}

		public void Activate()
		{

		}

		/// <summary>
		/// The return value matches the registration just made: two tracked armies, one of which
		/// stopped, plus one newly moving army gives a count of 2, a tooltip built from 2, and
		/// true.
		/// </summary>
		public bool UpdateRegistration(EndTurnWindow endTurnWindow)
		{
			this.UntrackImmobileArmies();
			this.TrackMobileArmies();
			this.RefreshTooltip(this.trackedArmies.Count);

			if (this.trackedArmies.Count > 0)
			{
				endTurnWindow.RegisterOverride(this);
			}
			else
			{
				endTurnWindow.UnregisterOverride(this);
			}

			return this.trackedArmies.Count > 0;
		}

		public void Unregister(EndTurnWindow endTurnWindow)
		{
			// Clearing here means the next UpdateRegistration rebuilds the list purely from armies
			// that are moving at that time.
			this.trackedArmies.Clear();
			endTurnWindow.UnregisterOverride(this);
		}
		#endregion

		#region Internal
		private void UntrackImmobileArmies()
		{
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			for (int i = this.trackedArmies.Count - 1; i >= 0; i--)
			{
				PresentationArmy presentationArmy = Presentation.Presentation.PresentationEntityFactoryController.GetArmy(this.trackedArmies[i]);
				if (presentationArmy == null || presentationArmy.PresentationUnit == null || !presentationArmy.PresentationUnit.IsAnyPawnMoving())
				{
					this.trackedArmies.RemoveAt(i);
					continue;
				}
			}
		}

		private void TrackMobileArmies()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			ArrayWithFrame<ArmyInfo> trackArmies = Snapshots.GameSnapshot.PresentationData.ArmyInfo;
			for (int i = 0, length = trackArmies.Length; i < length; i++)
			{
				ArmyInfo armyInfo = trackArmies[i];
				// Skips entries with a negative pool index or a zero GUID, armies of other
				// empires, and GUIDs already tracked, so the list never holds duplicates.
				if (armyInfo.PoolAllocationIndex >= 0 && !this.trackedArmies.Contains(armyInfo.SimulationEntityGUID) && armyInfo.SimulationEntityGUID != SimulationEntityGUID.Zero && armyInfo.EmpireIndex == empireIndex)
				{
                    PresentationArmy army = Presentation.Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                    if (army == null)
                    {
                        continue;
                    }
                    PresentationUnit presentationUnit = army.PresentationUnit;
                    if (presentationUnit != null && presentationUnit.IsAnyPawnMoving())
                    {
                        this.trackedArmies.Add(armyInfo.SimulationEntityGUID);
                    }
					continue;
				}
			}
		}

		private void RefreshTooltip(int armiesCount)
		{
			// A zero or negative count clears the tooltip instead of localizing a message with no
			// armies.
			if(armiesCount <= 0)
			{
				this.Tooltip = string.Empty;
				return;
			}

			this.Tooltip = Utils.TextUtils.Localize("%ArmyMovingEndTurnOverrideTitle", armiesCount);
		}
		#endregion
	}
}
