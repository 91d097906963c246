/*
 * Defines an editor tab that shows an export button only while a scenario is being edited, and
 * otherwise a notice. Pressing the button asks the game scenario service to export the scenario.
 * Start and Stop only call the base class.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class ScenarioEditorTab : EditorTab
	{
		public override string Name
		{
			get
			{
				return "Scenario";
			}
		}

		public override EmpireTypeFlags AllowedEmpireTypeFlags
		{
			get
			{
				return EmpireTypeFlags.NoEmpire;
			}
		}

		public override void Start()
		{
			base.Start();
		}

		public override void Stop()
		{
			base.Stop();
		}

        public override void Draw()
        {
            base.Draw();

            // The editing state is read from the scenario snapshot on every draw, so the button
            // appears or hides as editing starts or stops.
            if (!Snapshots.ScenarioSnapshot.PresentationData.IsEditingScenario)
            {
                GUILayout.Label("Only available during scenario edition.", Array.Empty<GUILayoutOption>());
                return;
            }

            if (GUILayout.Button("Export", Array.Empty<GUILayoutOption>()))
            {
                Services.GetService<IGameScenarioService>().ExportScenario();
            }
        }
    }
}
