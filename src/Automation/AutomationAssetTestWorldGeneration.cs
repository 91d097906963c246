/*
 * Times world generation for each entry in Parameters, once the out-of-game state is reached. For
 * each entry it builds a default generator input with the entry's width and height, a random seed
 * and four empire definitions. It then prepares the generator's tasks and runs generation while a
 * stopwatch measures it against the entry's Timeout. Session.SetLastMessage reports the start and
 * the end of each run.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor.Framework;
    using Cyrotor.Framework.Automation;
    using Cyrotor.IO;
    using Cyrotor.Mercury.Options;
    using Cyrotor.Mercury.WorldGenerator;
    using Cyrotor.Mercury.WorldGenerator.Generator;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestGeneration", menuName="Mercury/Production/AutomationTest/WorldGeneration")]
    public class AutomationAssetTestWorldGeneration : AutomationAssetTest
    {
        public GenerationParameter[] Parameters;

        public override IEnumerator DoTest()
        {
            yield return Operations.DoWaitForRuntimeState<Cyrotor.Mercury.Runtime.RuntimeState_OutGame>();
            Cyrotor.Stopwatch watch = new Cyrotor.Stopwatch();
            var worldGeneratorService = Cyrotor.Framework.Services.GetService<IWorldGeneratorService>();

            for (int i = 0; i < Parameters.Length; ++i)
            {
                var parameter = Parameters[i];
                var context = new WorldGeneratorContext();
                var worldGenInput = worldGeneratorService.CreateDefaultWorldGeneratorInput();
                // The cast to short keeps only the low 16 bits, so a width of 70000 becomes 4464.
                worldGenInput.Options.WorldWidth = (short)parameter.Width;
                worldGenInput.Options.WorldHeight = (short)parameter.Height;
                // The Random is seeded with the current millisecond (0 to 999), so there are at
                // most 1000 distinct seeds, each in the range 0 to 999999.
                worldGenInput.Options.GameSeed = new System.Random(DateTime.Now.Millisecond).Next(1000000);
                worldGenInput.Empires = new EmpireDefinition[4];
                for (int j = 0; j < 4; ++j)
                {
                    // All four empire definitions get Id 0.
                    worldGenInput.Empires[j] = new EmpireDefinition() { Id = 0 };
                }

                context.Input = worldGenInput;
                var generator = new WorldGenerator();
                generator.Setup(context);
                // Setup must run first so that Tasks and TaskManager exist before the tasks are
                // prepared with the same context.
                generator.TaskManager.Prepare(generator.Tasks, context);

                Session.SetLastMessage($"WorldGeneration start width {worldGenInput.Options.WorldWidth}, height {worldGenInput.Options.WorldHeight}, seed {worldGenInput.Options.GameSeed} and timeout {parameter.Timeout}.");

                // A fresh stopwatch per parameter, so each timeout check counts only this generation.
                watch = new Cyrotor.Stopwatch();
                watch.Start();

                // There is no yield inside the loop, so every generation in Parameters runs back
                // to back within one frame.
                generator.DoTask(context);

                // The check takes the entry's Timeout together with the stopwatch started just
                // before DoTask.
                Assert.CheckTimeout(parameter.Timeout, watch, "WorldGeneration take to much time.");

                Session.SetLastMessage("WorldGeneration end.");
            }
        }


        /// <summary>
        /// Marked Serializable so the entries can be edited in the Parameters array on the asset.
        /// </summary>
        [Serializable]
        public struct GenerationParameter
        {
            public int Width;
            public int Height;
            /// <summary>
            /// Passed with the stopwatch to Assert.CheckTimeout after generation finishes.
            /// </summary>
            public int Timeout;
        }
    }
}
