/*
 * In-game diplomacy test that passes TurnCount turns and moves a small state machine forward on
 * each tick. The machine looks in the diplomatic snapshot for an empire allied with the local
 * empire and selects it with the diplomatic cursor. Once the cursor snapshot has refreshed, it
 * posts a propose-alliance order and waits for that order to finish. The test passes only if the
 * machine reaches Success before the turns run out.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
	[CreateAssetMenu(fileName = "TestDiplomacy", menuName = "Mercury/Production/AutomationTest/Diplomacy")]
	public class AutomationAssetTestDiplomacy : AutomationAssetTest
	{
		private enum AutoTestState
		{
			WaitingForRelation,
			WaitingForSnapshot,
			WaitingForOrderResponse,
			WaitingForProposition,
			Success,
			Count
		}

		public int TurnCount = 50;

		/// <summary>
		/// Reset at the start of each DoTest so that state from an earlier run does not carry over.
		/// </summary>
		private AutoTestState autoTestState = AutoTestState.WaitingForRelation;

		private PostOrderTicket postOrderTicket;

		/// <summary>
		/// Stays -1 until an allied empire is found, and then becomes the target of the alliance
		/// order.
		/// </summary>
		private int otherEmpireIndex = -1;

		public override System.Collections.IEnumerator DoTest()
		{
			autoTestState = AutoTestState.WaitingForRelation;
			postOrderTicket = null;
			otherEmpireIndex = -1;
			MercuryPreferences.AutoTestVerboseChoreographyLogs = true;
			MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = true;
			MercuryPreferences.AutoTestActivateBattleStateTimeout = true;
			MercuryPreferences.AutoTestUseAIEmpireReady = true;
			Assert.CheckRuntimeState<RuntimeState_InGame>();
			// OnTick is the per-turn callback, so Success must be reached within TurnCount turns
			// or the final assertion fails.
			yield return Operations.InGame.DoPassNumberOfTurns(TurnCount, OnTick);
			Assert.CheckRuntimeState<RuntimeState_InGame>();
			Cyrotor.Framework.Automation.Assert.IsTrue(autoTestState == AutoTestState.Success);
		}

		private void OnTick(int turnIndex)
		{
			if (autoTestState == AutoTestState.WaitingForRelation)
			{
				Cyrotor.Framework.Automation.Assert.IsNotNull(Snapshots.DiplomaticSnapshot);
				Cyrotor.Framework.Automation.Assert.IsNotNull(((Snapshot<DiplomaticSnapshot.Data>)Snapshots.DiplomaticSnapshot).PresentationData);
				Cyrotor.Framework.Automation.Assert.IsNotNull(((Snapshot<DiplomaticSnapshot.Data>)Snapshots.DiplomaticSnapshot).PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries);
				DiplomaticRelationSummaryInfo[] relationSummaries = ((Snapshot<DiplomaticSnapshot.Data>)Snapshots.DiplomaticSnapshot).PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries;
				// Picks the first relation in the Alliance state and stops the scan. If there is
				// none, the state is unchanged and the scan repeats on the next tick.
				for (int j = relationSummaries.Length, index = 0; index != j; index++)
				{
					DiplomaticRelationSummaryInfo diplomaticRelationSummaryInfo = relationSummaries[index];
					if (diplomaticRelationSummaryInfo.CurrentState == DiplomaticStateType.Alliance)
					{
						Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(diplomaticRelationSummaryInfo.OtherEmpireIndex);
						otherEmpireIndex = diplomaticRelationSummaryInfo.OtherEmpireIndex;
						Cyrotor.Framework.Automation.Assert.IsTrue(Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedEmpire);
						autoTestState = AutoTestState.WaitingForSnapshot;
						break;
					}
				}
			}
			// The state checks are plain ifs, not else-ifs, so a single tick can find the ally,
			// post the order and even finish if each step is already ready.
			if (autoTestState == AutoTestState.WaitingForSnapshot)
			{
				// Returns early and tries again on later ticks until the cursor snapshot has been
				// refreshed.
				if (!((Snapshot)Snapshots.DiplomaticCursorSnapshot).HasBeenRefreshedSinceStarted)
				{
					return;
				}
				OrderDiplomaticAction order = new OrderDiplomaticAction
				{
					OtherEmpireIndex = otherEmpireIndex,
					DiplomaticAction = DiplomaticAction.ProposeAlliance
				};
				postOrderTicket = SandboxManager.PostAndTrackOrder(order);
				autoTestState = AutoTestState.WaitingForProposition;
			}
			if (autoTestState == AutoTestState.WaitingForProposition)
			{
				Cyrotor.Framework.Automation.Assert.IsNotNull(postOrderTicket);
				if (!((AsyncOperation)postOrderTicket).IsDone)
				{
					return;
				}
				// Any response other than Processed fails the test here.
				Cyrotor.Framework.Automation.Assert.IsTrue(postOrderTicket.Result == PostOrderResponse.Processed);
				autoTestState = AutoTestState.Success;
			}
		}
	}
}
