/*
 * Automation test that starts out of game, joins the lobby named by the session configuration's
 * multiplayer session name, marks the player ready, waits for the server to launch the game and
 * then asserts that the runtime is in game.
 */
using Cyrotor.Framework.Automation;
using Cyrotor.Mercury.Runtime;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
	[CreateAssetMenu(fileName = "TestJoinGame", menuName = "Mercury/Production/AutomationTest/JoinGame")]
	public class AutomationAssetClientJoinLobby : AutomationAssetTest
	{
		public override System.Collections.IEnumerator DoTest()
		{
			Assert.CheckRuntimeState<RuntimeState_OutGame>();
			Cyrotor.Framework.Automation.SessionConfiguration sessionConfiguration = Cyrotor.Framework.Automation.Session.SessionConfiguration as Cyrotor.Framework.Automation.SessionConfiguration;
			yield return Operations.OutGame.DoJoinLobby(sessionConfiguration.MultiplayerSessionName);
			yield return Operations.Staging.DoSetPlayerReadyAndWaitForServerToLaunchGame();
			Assert.CheckRuntimeState<RuntimeState_InGame>();
		}
	}
}
