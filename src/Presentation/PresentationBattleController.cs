/*
 * Mirrors the simulation's battle reports as PresentationBattle objects and drives them each
 * frame. When the battle report snapshot changes, a PresentationBattle is created for each report
 * not yet past BattleConclusion whose guid is not already tracked. OnUpdate then synchronizes and
 * updates every battle and drops those whose guid has become Zero, raising
 * BattlesCollectionChanged on both add and remove. OnUpdate and OnLateUpdate do nothing until the
 * controller is Started and the game has begun. Four stacks recycle the async request operations
 * handed out to callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Audio;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Context;
using Cyrotor.Graphics.Options;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;

namespace Cyrotor.Mercury.Presentation
{
	using Session;

	public class PresentationBattleController : PresentationController
	{
		public UnityEngine.Color BattleMoveHighlightColor = new UnityEngine.Color(1.0f, 1.0f, 1.0f, .3f);

		/// <summary>
		/// Battles are kept in the order they were added. The lookups below scan this list linearly
		/// and return the first match by guid or by position.
		/// </summary>
		internal List<PresentationBattle> Battles = new List<PresentationBattle>();

		/// <summary>
		/// These are free lists for pooled request operations. Each Get method below pops one if
		/// any are free, otherwise it builds a new one bound to the matching _Dismissed handler,
		/// which pushes it back here. An operation can therefore be handed out again only after it
		/// has been dismissed.
		/// </summary>
		Stack<BattleUnitActionForecastAsyncOperation> freeBattleUnitActionForecastAsyncOperations = new Stack<BattleUnitActionForecastAsyncOperation>();
		Stack<BattleUnitActionAtAsyncOperation> freeBattleUnitActionAtAsyncOperations = new Stack<BattleUnitActionAtAsyncOperation>();
		Stack<BattleUnitAvailableTargetsAroundAsyncOperation> freeBattleUnitAvailableTargetsAroundAsyncOperations = new Stack<BattleUnitAvailableTargetsAroundAsyncOperation>();
		Stack<CanRetreatFromBattleAsyncOperation> freeCanRetreatFromBattleAsyncOperations = new Stack<CanRetreatFromBattleAsyncOperation>();

		public BattleUnitActionForecastAsyncOperation GetForcastBattleUnitActionRequest()
		{
			if (this.freeBattleUnitActionForecastAsyncOperations.Count > 0)
			{
				return this.freeBattleUnitActionForecastAsyncOperations.Pop();
			}
			else
			{
				return new BattleUnitActionForecastAsyncOperation(this.BattleUnitActionForecastAsyncOperation_Dismissed);
			}
		}

		public BattleUnitActionAtAsyncOperation GetBattleUnitActionAtAsyncOperation()
		{
			if (this.freeBattleUnitActionAtAsyncOperations.Count > 0)
			{
				return this.freeBattleUnitActionAtAsyncOperations.Pop();
			}
			else
			{
				return new BattleUnitActionAtAsyncOperation(this.BattleUnitActionAtAsyncOperation_Dismissed);
			}
		}

		public BattleUnitAvailableTargetsAroundAsyncOperation GetBattleUnitAvailableTargetsAroundAsyncOperation()
		{
			if (this.freeBattleUnitAvailableTargetsAroundAsyncOperations.Count > 0)
			{
				return this.freeBattleUnitAvailableTargetsAroundAsyncOperations.Pop();
			}
			else
			{
				return new BattleUnitAvailableTargetsAroundAsyncOperation(this.BattleUnitAvailableTargetsAroundAsyncOperation_Dismissed);
			}
		}

		public CanRetreatFromBattleAsyncOperation GetCanRetreatFromBattleAsyncOperation()
		{
			if (this.freeCanRetreatFromBattleAsyncOperations.Count > 0)
			{
				return this.freeCanRetreatFromBattleAsyncOperations.Pop();
			}
			else
			{
				return new CanRetreatFromBattleAsyncOperation(this.CanRetreatFromBattleAsyncOperation_Dismissed);
			}
		}

		void BattleUnitActionForecastAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
		{
			this.freeBattleUnitActionForecastAsyncOperations.Push(requestAsyncOperation as BattleUnitActionForecastAsyncOperation);
		}

		void BattleUnitActionAtAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
		{
			this.freeBattleUnitActionAtAsyncOperations.Push(requestAsyncOperation as BattleUnitActionAtAsyncOperation);
		}

		void BattleUnitAvailableTargetsAroundAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
		{
			this.freeBattleUnitAvailableTargetsAroundAsyncOperations.Push(requestAsyncOperation as BattleUnitAvailableTargetsAroundAsyncOperation);
		}

		void CanRetreatFromBattleAsyncOperation_Dismissed(RequestAsyncOperation requestAsyncOperation)
		{
			this.freeCanRetreatFromBattleAsyncOperations.Push(requestAsyncOperation as CanRetreatFromBattleAsyncOperation);
		}

		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();

			// The terrain debugging service may not exist yet when startup begins. The coroutine
			// yields one frame at a time and retries until it appears, and nothing after this loop
			// runs before that.
			this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
			while (this.terrainDebuggingService == null)
			{
				yield return null;
				this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
			}			

			// The returned id is stored statically so that DoShutdown can unbind the layer and
			// reset the id to -1.
			DebugLayerID = this.terrainDebuggingService.BindDebugLayer("BattleDebugLayerID");	

			Snapshots.GameSnapshot.PresentationDataChanged		+= this.GameSnapshot_PresentationDataChanged;
			Snapshots.BattleReportSnapshot.PresentationDataChanged	+= this.BattleReportSnapshot_PresentationDataChanged;
			// Presentation_PresentationChange unsubscribes itself on its first call, so it only
			// triggers one initial build of battles from the report snapshot.
			Presentation.PresentationChange					+= this.Presentation_PresentationChange;
			Presentation.PresentationVisibilityController.PresentationBattleVisibilityDataChanged += this.Presentation_PresentationBattleVisibilityChange;
			
			// This runs once now so that localEmpireIndex and any listeners match the current
			// snapshot without waiting for the first PresentationDataChanged event.
			this.SynchronizeLocalEmpire();

			Presentation.PresentationBattleReportController = this;

			this.OnPresentationControllerStarted();			

			// The services are fetched after OnPresentationControllerStarted, so these static
			// fields are still unset while that call runs.
			GameplaySettingsService = Services.GetService<IGameplaySettingsService>();
			SessionService = Services.GetService<ISessionService>();		
		}

		public override IEnumerator DoShutdown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged		-= this.GameSnapshot_PresentationDataChanged;
			Snapshots.BattleReportSnapshot.PresentationDataChanged -= this.BattleReportSnapshot_PresentationDataChanged;
						
			this.terrainDebuggingService.UnbindDebugLayer(DebugLayerID);
			PresentationBattleController.DebugLayerID = -1;

			Presentation.PresentationBattleReportController = null;

			this.OnPresentationControllerShutdown();

			yield break;
		}

		/// <summary>
		/// This starts at -1, a value no byte empire index can take, so the first
		/// SynchronizeLocalEmpire always raises LocalEmpireChange. For example, a local index of 0
		/// compares as 0 != -1.
		/// </summary>
		int localEmpireIndex = -1;

		public bool TryGetBattle(SimulationEntityGUID battleGuid, out PresentationBattle presentationBattleReport)
		{
			int battleCount = this.Battles.Count;
			for (int iBattle = 0; iBattle < battleCount; ++iBattle)
			{
				if (this.Battles[iBattle].BattleGuid == battleGuid)
				{
					presentationBattleReport = this.Battles[iBattle];
					return true;
				}
			}

			presentationBattleReport = null;
			return false;
		}

		public PresentationBattle GetBattleAt(WorldPosition worldPosition)
		{
			int battleCount = this.Battles.Count;
			for (int iBattle = 0; iBattle < battleCount; ++iBattle)
			{
				PresentationBattle presentationBattleReport = this.Battles[iBattle];
				// This relies on the declaration order of PresentationBattleStatus. States up to
				// ResultAcknowledge, plus WaitForTurnBegin, count as occupying their arena, and
				// the first such battle whose arena contains the position is returned.
				if (presentationBattleReport.CurrentBattleState <= PresentationBattleStatus.ResultAcknowledge ||
					presentationBattleReport.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin)
				{
					if (presentationBattleReport.Arena.Contains(worldPosition) == true)
					{
						return presentationBattleReport;
					}
				}
			}

			return null;
		}

		public PresentationBattle GetBattle(SimulationEntityGUID battleGuid)
		{
			int battleCount = this.Battles.Count;
			for (int iBattle = 0; iBattle < battleCount; ++iBattle)
			{
				if (this.Battles[iBattle].BattleGuid == battleGuid)
				{
					return this.Battles[iBattle];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true if there is a battle running
		/// </summary>
		public bool HasRunningBattle()
		{
			int battleCount = this.Battles.Count;
			for (int iBattle = 0; iBattle < battleCount; ++iBattle)
			{
				// Any state declared before WaitForTurnBegin counts as running, so a single such
				// battle is enough to return true.
				if (this.Battles[iBattle].CurrentBattleState < PresentationBattleStatus.WaitForTurnBegin)
				{
					return true;
				}
			}
			return false;
		}		

		public event Action BattlesCollectionChanged;

		public const double MaximumBattlePawnCreationFrameDuration = 3.0;

		/// <summary>
		/// This is reset to 0 at the start of each OnUpdate, before any battle synchronizes, so it
		/// only covers the current frame.
		/// </summary>
		public static double BattlePawnCreationTimeSpentThisFrame = 0;

		#region Events
		public event Action<PresentationBattle> BattleActionExecuted;
		#endregion

		#region Synchro
		internal override void OnUpdate()
		{
			if (this.status != PresentationControllerStatusEnum.Started)
			{
				return;
			}
			if (!Presentation.PresentationStartupController.IsGameStarted)
			{
				return;
			}

			BattlePawnCreationTimeSpentThisFrame = 0;

			int battleCount = this.Battles.Count;
			// The loop iterates backwards so that RemoveAt below does not shift battles that have
			// not been visited yet.
			for (int iBattle = battleCount - 1; iBattle >= 0; --iBattle)
			{
				PresentationBattle presentationBattle = this.Battles[iBattle];
				presentationBattle.Synchronize();
				presentationBattle.OnUpdate();

				// A battle whose guid is Zero after Synchronize is discarded. Its ActionExecuted
				// handler is detached first, so the dropped battle no longer forwards actions.
				if (presentationBattle.BattleGuid == SimulationEntityGUID.Zero)
				{
					presentationBattle.ActionExecuted -= this.BattleReport_BattleReportActionExecuted;
					this.Battles.RemoveAt(iBattle);
					this.BattlesCollectionChanged?.Invoke();
				}
			}
		}

		internal override void OnLateUpdate()
		{
			if (this.status != PresentationControllerStatusEnum.Started)
			{
				return;
			}
			if (!Presentation.PresentationStartupController.IsGameStarted)
			{
				return;
			}

			int battleCount = this.Battles.Count;
			for (int iBattle = battleCount - 1; iBattle >= 0; --iBattle)
			{
				PresentationBattle presentationBattle = this.Battles[iBattle];
				presentationBattle.OnLateUpdate();
			}
		}
		#endregion

		public event Action<int> LocalEmpireChange;

		#region Daemons
		void GameSnapshot_PresentationDataChanged()
		{
			this.SynchronizeLocalEmpire();
		}

		private void SynchronizeLocalEmpire()
		{
			byte newLocalEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (this.localEmpireIndex != newLocalEmpireIndex)
			{
				this.localEmpireIndex = newLocalEmpireIndex;
				this.LocalEmpireChange?.Invoke(this.localEmpireIndex);
			}
		}

		private void Presentation_PresentationBattleVisibilityChange()
		{
			int battleCount = this.Battles.Count;
			for (int iBattle = 0; iBattle < battleCount; ++iBattle)
			{
				PresentationBattle battle = this.Battles[iBattle];
				bool shouldBeVisible = battle.ShouldBeVisible();
				// The feedback is toggled only on an actual change, so repeated visibility events
				// for an unchanged battle cost only this check.
				if(battle.IsDisplayed != shouldBeVisible)
                {
					battle.ToggleBattleArenaFeedback(shouldBeVisible);
                }
			}
		}

		private void Presentation_PresentationChange(PresentationChangeEventArgs eventArgs)
		{
			Presentation.PresentationChange -= this.Presentation_PresentationChange;
			BattleReportSnapshot_PresentationDataChanged();
		}

		private void BattleReport_BattleReportActionExecuted(PresentationBattle presentationBattleReport)
		{
			this.BattleActionExecuted?.Invoke(presentationBattleReport);
		}

		private void BattleReportSnapshot_PresentationDataChanged()
		{
			int battleReportCount = Snapshots.BattleReportSnapshot.PresentationData.BattleReportCount;
			for (int i = 0; i < battleReportCount; ++i)
			{
				BattleReport battleReport = Snapshots.BattleReportSnapshot.PresentationData[i];
				// Reports past BattleConclusion are not turned into presentation battles. Reports
				// already tracked by guid are skipped too, so repeated snapshot changes do not
				// create duplicates.
				if (battleReport.SimulationBattleState > SimulationActorBattle.BattleState.BattleConclusion)
				{
					continue;
				}
				if (TryGetBattle(battleReport.BattleGuid, out PresentationBattle checkPresentationBattle))
				{
					continue;
				}

				PresentationBattle presentationBattle = new PresentationBattle(battleReport);
				Battles.Add(presentationBattle);
				// BattleReport_BattleReportActionExecuted forwards this event to
				// BattleActionExecuted. OnUpdate detaches the handler when the battle is removed.
				presentationBattle.ActionExecuted += this.BattleReport_BattleReportActionExecuted;
				this.BattlesCollectionChanged?.Invoke();
			}
		}
		#endregion

		#region DebugLayer
		/// <summary>
		/// The id is -1 while no debug layer is bound.
		/// </summary>
		internal static int DebugLayerID = -1;
		public TileColorData DebugTileColorData;
		#endregion

		#region Battle Services

		//Initialized in DoStart
		internal static IGameplaySettingsService GameplaySettingsService;
		internal static ISessionService SessionService;
		#endregion

		#region Battle Help TMP
		TerrainDebuggingService terrainDebuggingService;
		#endregion
	}
}
