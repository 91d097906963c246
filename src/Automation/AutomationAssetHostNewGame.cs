/*
 * Host-side automation test that starts out of game and opens the new-game screen. It then reopens
 * a session of the chosen lobby type under the session configuration's multiplayer name and waits
 * for clients. Finally it marks the host ready, launches the game and asserts that the runtime is
 * in game.
 */
using Cyrotor.Framework.Automation;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.Runtime;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
	[CreateAssetMenu(fileName = "TestHostNewGame", menuName = "Mercury/Production/AutomationTest/HostNewGame")]
	public class AutomationAssetHostNewGame : AutomationAssetTest
	{
		public LobbyType LobbyType = LobbyType.Matchmaking;

		/// <summary>
		/// This is the number passed to DoWaitForClient before launch, so launch waits until this
		/// many clients have joined.
		/// </summary>
		public int NumberOfClientToWait = 1;

		public ControlledByHumanBinding AIControlledByHumanBinding;

		public EmpireReadyOrderPolicy AIEmpireReadyOrderPolicy;

		public float NumberOfSecondsBeforeAISendEmpireReadyOrder;

		public override System.Collections.IEnumerator DoTest()
		{
			Cyrotor.Framework.Automation.SessionConfiguration sessionConfiguration = Cyrotor.Framework.Automation.Session.SessionConfiguration as Cyrotor.Framework.Automation.SessionConfiguration;
			Assert.CheckRuntimeState<RuntimeState_OutGame>();
			yield return Operations.OutGame.DoOpenNewGameScreen();
			yield return Operations.Staging.DoReopenSession(LobbyType, sessionConfiguration.MultiplayerSessionName);
			yield return Operations.Staging.DoWaitForClient(NumberOfClientToWait);
			// The three AI fields are used only here and are passed unchanged to the launch step.
			yield return Operations.Staging.DoSetPlayerReadyAndLaunchGame(AIControlledByHumanBinding, AIEmpireReadyOrderPolicy, NumberOfSecondsBeforeAISendEmpireReadyOrder);
			Assert.CheckRuntimeState<RuntimeState_InGame>();
		}
	}
}
