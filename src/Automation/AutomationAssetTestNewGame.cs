/*
 * Starts a new game from the out-of-game state and ends by requiring the in-game state. It opens
 * the new-game screen and reads difficulty and speed from the game options service. Those values
 * are applied as lobby settings, and the player is then marked ready with the configured AI
 * binding, ready-order policy and delay. Difficulty is the option's default unless
 * RandomGameDifficulty is set. Speed is the default unless GameSpeed names one of the option's
 * states, and a name that matches no state fails an assertion.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using Cyrotor.Framework;
    using Cyrotor.Framework.Automation;
    using Cyrotor.Framework.Options;
    using Cyrotor.Mercury.AI;
    using Cyrotor.Mercury.Options;
    using Cyrotor.Mercury.Runtime;
    using System;
    using System.Collections;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestNewGame", menuName="Mercury/Production/AutomationTest/NewGame")]
    public class AutomationAssetTestNewGame : AutomationAssetTest
    {
        public ControlledByHumanBinding AIControlledByHumanBinding;
        public EmpireReadyOrderPolicy AIEmpireReadyOrderPolicy;
        public float NumberOfSecondsBeforeAISendEmpireReadyOrder;
        public bool RandomGameDifficulty;
        public string GameSpeed;

        public override IEnumerator DoTest()
        {
            Assert.CheckRuntimeState<RuntimeState_OutGame>();
            yield return Operations.OutGame.DoOpenNewGameScreen();

            // The options service is fetched only after the new-game screen has opened, and it is
            // checked before any option is read.
            IGameOptionsService optionService = Services.GetService<IGameOptionsService>();
            Cyrotor.Framework.Automation.Assert.IsNotNull(optionService);

            IGameOption difficulty = optionService.GetOption(new StaticString("GameOption_GameDifficulty"));
            var gameDifficultyValue = difficulty.OptionDefinition.Default;
            if (this.RandomGameDifficulty)
            {
                // The index comes from the build revision rather than a random generator, so the
                // same revision always picks the same difficulty.
                int revision = Cyrotor.Framework.Application.Version.Revision;

                //you can pass CI_PIPELINE_IID to give it to generation like revision. 
                string pipelineId = System.Environment.GetEnvironmentVariable("CI_PIPELINE_IID");
                if (pipelineId != null)
                {
                    int parsedPipelineId;
                    // A CI_PIPELINE_IID value that is not an integer is ignored, and the build
                    // revision is kept.
                    if (int.TryParse(pipelineId, out parsedPipelineId))
                    {
                        revision = parsedPipelineId;
                    }
                }



                // Takes the revision modulo the number of states. For example, revision 1234 with
                // 5 difficulty states picks index 4.
                var difficultyIndex = revision % difficulty.StatesCount;
                gameDifficultyValue = difficulty.GetState(difficultyIndex).Value;
            }

            IGameOption speed = optionService.GetOption(new StaticString("GameOption_GameSpeed"));
            var gameSpeedValue = speed.OptionDefinition.Default;
            if (!string.IsNullOrEmpty(this.GameSpeed))
            {
                bool isASpeedFound = false;
                for (int i = 0; i < speed.StatesCount; ++i)
                {
                    // Each speed state's value is compared with GameSpeed, and the loop stops at
                    // the first match.
                    if (speed.GetState(i).Value == this.GameSpeed)
                    {
                        gameSpeedValue = speed.GetState(i).Value;
                        isASpeedFound = true;
                        break;
                    }
                }
                Cyrotor.Framework.Automation.Assert.IsTrue(isASpeedFound, "Can't found game speed '" + this.GameSpeed + "' in game options.");
            }

            // The chosen difficulty and speed are applied to the lobby before the player is set
            // ready, and launching depends on the three AI fields.
            yield return Operations.Staging.DoSetLobbySettings(gameDifficultyValue, gameSpeedValue);
            yield return Operations.Staging.DoSetPlayerReadyAndLaunchGame(this.AIControlledByHumanBinding, this.AIEmpireReadyOrderPolicy, this.NumberOfSecondsBeforeAISendEmpireReadyOrder);
            Assert.CheckRuntimeState<RuntimeState_InGame>();
        }
    }
}
