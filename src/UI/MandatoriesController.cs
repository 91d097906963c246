/*
 * Builds the set of mandatories by reflection, keeps it sorted by Priority, and passes their state
 * to registered listeners. Load creates one instance per concrete Mandatory subclass and fixes the
 * read-only view that listeners receive. While presentation runs, any activity change re-marks the
 * highest-priority mandatory, refreshes every listener and dirties the window service. Changes in
 * end-turn ability or in the mandatories setting make each mandatory recompute itself.
 */
#region Namespaces

#region Mercury

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

#endregion

#region Cyrotor

using Cyrotor.UI.Windows;

#endregion

#region System

using System;
using System.Reflection;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

#endregion

namespace Cyrotor.Mercury.UI
{
	public class MandatoriesController : IMandatoriesController
	{
		#region Public Methods

		public ReadOnlyCollection<Mandatory> AllMandatories
		{
			get { return allMandatoriesReadOnly; }
		}

		/// <summary>
		/// Ids are assigned in discovery order before sorting, so they do not match list positions.
		/// A linear search is therefore needed, returning null when the id is absent.
		/// </summary>
		public Mandatory FindMandatory(int id)
		{
			for (int i = allMandatories.Count; i-->0;)
			{
				Mandatory mandatory = allMandatories[i];
				if (mandatory.Id == id)
					return mandatory;
			}
			return null;
		}

		/// <summary>
		/// Returns the first match in priority order; subclasses of TMandatory also match.
		/// </summary>
		public TMandatory FindMandatory<TMandatory>() where TMandatory : Mandatory
		{
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
			{
				TMandatory mandatory = allMandatories[i] as TMandatory;
				if (mandatory is not null)
					return mandatory;
			}
			return null;
		}

		public bool AnyActiveMandatory()
		{
			return allMandatories.Exists(m => m.IsActive);
		}

		public int ComputeNumberOfActiveMandatories()
		{
			int count = 0;
			for (int i = allMandatories.Count; i-->0;)
			{
				if (allMandatories[i].IsActive)
					count++;
			}
			return count;
		}

		/// <summary>
		/// Matches the exact runtime type only, so passing a base type activates nothing; unknown
		/// types are ignored.
		/// </summary>
		public void Activate(Type mandatoryType)
		{
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
			{
				Mandatory mandatory = allMandatories[i];
				if (mandatory.GetType() == mandatoryType)
				{
					mandatory.Activate();
					return;
				}
			}
		}

		#endregion Public Methods

		#region Internal Methods

		/// <summary>
		/// Every concrete type assignable to Mandatory in every loaded assembly is created through
		/// its parameterless constructor. An instance whose Accessibility is below the application
		/// version's is discarded. Ids come from the list count before each add, giving 0, 1, 2 in
		/// discovery order.
		/// </summary>
		internal void Load()
		{
			Type mandatoryType = typeof(Mandatory);
			Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < allAssemblies.Length; i++)
			{
				try
				{
					Type[] allTypes = allAssemblies[i].GetTypes();
					for (int j = 0, jmax = allTypes.Length; j < jmax; j++)
					{
						Type currentType = allTypes[j];
						if (currentType.IsAbstract || mandatoryType.IsAssignableFrom(currentType) == false)
							continue;
						Mandatory mandatory = Activator.CreateInstance(currentType) as Mandatory;
						if (mandatory.Accessibility < Framework.Application.Version.Accessibility)
						{
							mandatory = null;
							continue;
						}
						mandatory.Load(allMandatories.Count);
						allMandatories.Add(mandatory);
					}
				}
				catch (Exception exception)
				{
					// Any exception within one assembly, whether from GetTypes, CreateInstance or
					// Load, is logged and the rest of that assembly is skipped. Mandatories
					// already added from it stay.
					Diagnostics.LogError("Failed to get types from assembly '{0}'.", allAssemblies[i].FullName);
					Diagnostics.LogException(exception);
				}
			}
			// Sort uses CompareTo on Priority, so lower values come first: a priority-5 mandatory
			// precedes a priority-40 one. MarkHighestPriority depends on this order.
			allMandatories.Sort();
			allMandatoriesReadOnly = allMandatories.AsReadOnly();
		}

		internal void Unload()
		{
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
				allMandatories[i].Unload();
			allMandatoriesReadOnly = null;
			allMandatories.Clear();
		}

		/// <summary>
		/// The new listener is refreshed at once with the current view rather than waiting for the
		/// next change.
		/// </summary>
		internal void RegisterListener(IMandatoriesListener listener)
		{
			allListeners.Add(listener);
			listener.Refresh(allMandatoriesReadOnly);
		}

		/// <summary>
		/// Listeners are told to clear before they are dropped, so none keeps stale entries.
		/// </summary>
		internal void UnregisterAllListeners()
		{
			ClearAllListeners();
			allListeners.Clear();
		}

		/// <summary>
		/// Each mandatory's own start already runs Refresh before these handlers are attached, so
		/// that first activity change is not observed here. RefreshAllListeners then sends the
		/// initial state.
		/// </summary>
		internal void OnPresentationStarted()
		{
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
			{
				Mandatory mandatory = allMandatories[i];
				mandatory.OnPresentationStarted();
				mandatory.IsActiveChanged += Mandatory_IsActiveChanged;
				mandatory.RefreshPerformed += Mandatory_RefreshPerformed;
			}
			RefreshAllListeners();

			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			SettingUtils.SettingService.ActivateMandatoriesValueChange += SettingService_ActivateMandatoriesValueChange;
		}

		/// <summary>
		/// Listeners are cleared first, and handlers are detached before each mandatory shuts down
		/// and sets itself inactive. canEndTurn is reset so the first snapshot after a restart that
		/// allows ending the turn counts as a change.
		/// </summary>
		internal void OnPresentationShuttingDown()
		{
			ClearAllListeners();
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
			{
				Mandatory mandatory = allMandatories[i];
				mandatory.IsActiveChanged -= Mandatory_IsActiveChanged;
				mandatory.RefreshPerformed -= Mandatory_RefreshPerformed;
				mandatory.OnPresentationShuttingDown();
			}

			canEndTurn = false;

			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			if(SettingUtils.SettingService != null)
				SettingUtils.SettingService.ActivateMandatoriesValueChange -= SettingService_ActivateMandatoriesValueChange;
		}

		#endregion Internal Methods

		#region Private Methods

		private void RefreshAllListeners()
		{
			for (int i = 0, imax = allListeners.Count; i < imax; i++)
				allListeners[i].Refresh(allMandatoriesReadOnly);
		}

		private void ClearAllListeners()
		{
			for (int i = 0, imax = allListeners.Count; i < imax; i++)
				allListeners[i].Clear();
		}

		private void RefreshAllMandatories()
		{
			for (int i = 0, imax = allMandatories?.Count??0; i < imax; i++)
				allMandatories[i].Refresh();
		}

		/// <summary>
		/// Flags only the first active mandatory in sorted order. Example: priorities 0 inactive,
		/// 40 active and 80 active give the flag to the 40 one only.
		/// </summary>
		private void MarkHighestPriority()
		{
			bool validHighestPriority = true;
			for (int i = 0, imax = allMandatories.Count; i < imax; i++)
			{
				Mandatory mandatory = allMandatories[i];
				bool isHighestPriority = mandatory.IsActive && validHighestPriority;
				mandatory.IsHighestPriority = isHighestPriority;
				if (isHighestPriority)
					validHighestPriority = false;
			}
		}

		private void Mandatory_IsActiveChanged(Mandatory source)
		{
			MarkHighestPriority();
			RefreshAllListeners();

			WindowsUtils.WindowsService.Dirtyfy();
		}

		private void Mandatory_RefreshPerformed(Mandatory source)
		{
			RefreshAllListeners();
		}

		/// <summary>
		/// Mandatory.Refresh requires CanEndTurn, so all mandatories are recomputed only when that
		/// value flips.
		/// </summary>
		private void GameSnapshot_PresentationDataChanged()
		{
			bool canEndTurn = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn;
			if (this.canEndTurn != canEndTurn)
			{
				this.canEndTurn = canEndTurn;
				RefreshAllMandatories();
			}
		}

		private void SettingService_ActivateMandatoriesValueChange()
		{
			RefreshAllMandatories();
		}

		#endregion Private Methods

		#region Fields

		private ReadOnlyCollection<Mandatory> allMandatoriesReadOnly;
		private List<Mandatory> allMandatories = new List<Mandatory>();
		private List<IMandatoriesListener> allListeners = new List<IMandatoriesListener>();
		private bool canEndTurn = false;

		#endregion Fields

		/// <summary>
		/// Lower numbers rank first under Mandatory.CompareTo. Highest and Exception share 0, and
		/// Lowest is the default Priority.
		/// </summary>
		public static class Priorities
		{
			public const int Highest = 0;
			public const int Lowest = 99;
			public const int Exception = 0;
			public const int FurtherableArmies = 5;
			public const int CreateFirstReligion = 10;
			public const int ReligionTenetsChoice = 15;
			public const int CivicsShakedown = 20;
			public const int DemandsRefusedPending = 25;
			public const int DiplomaticPropositionPending = 30;
			public const int Diplomatic = 35;
			public const int IdleArmy = 40;
			public const int IdleSettlement = 60;
			public const int NarrativeEvent = 70;
			public const int IdleResearch = 80;
			public const int FirstCity = 81;
			public const int OngoingBattle = 90;
			public const int UnlockedFactionEvolution = 98;
		}
	}
}
