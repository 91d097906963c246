using System.Linq;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	/// <summary>
	/// Hosts the scenario editor's tabs: the user picks a tab and an empire (none, a major or a minor empire); the tab is
	/// started while it is picked and the window shown, and drawn when it allows the picked empire's type.
	/// </summary>
	public class FloatingWindow_ScenarioEditor : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private readonly EditorTab[] tabs =
		{
			new ScenarioEditorTab(),
			new EmpireEditorTab(),
			new TechnologyEditorTab(),
			new CivicsEditorTab(),
			new DiplomacyEditorTab(),
			new VisionEditorTab(),
			new SettlementEditorTab(),
			new MilitaryEditorTab(),
			new MinorFactionEditorTab(),
			new CuriosityEditorTab(),
			new PathCuriosityEditorTab(),
		};

		private int tabIndex;

		private int empireIndex = -1;

		protected override void OnBecomeVisible()
		{
			base.OnBecomeVisible();
			this.tabs[this.tabIndex].Start();
		}

		protected override void OnBecomeInvisible()
		{
			this.tabs[this.tabIndex].Stop();
			base.OnBecomeInvisible();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			int tabIndex = GUILayout.Toolbar(this.tabIndex, this.tabs.Select(tab => tab.Name).ToArray(), "PopupWindow.ToolbarButton");
			if (tabIndex != this.tabIndex)
			{
				this.tabs[this.tabIndex].Stop();
				this.tabIndex = tabIndex;
				this.tabs[this.tabIndex].Start();
			}

			// Major empires come first in the game snapshot's empires, then the minor ones.
			GameSnapshot.Data gameData = Snapshots.GameSnapshot.PresentationData;
			int majorEmpires = gameData?.NumberOfMajorEmpires ?? 0;
			int empires = majorEmpires + (gameData?.NumberOfMinorEmpires ?? 0);
			string[] empireNames = Enumerable.Range(-1, empires + 1).Select(index => index < 0 ? "No empire" : (index < majorEmpires ? "Empire " : "Minor empire ") + index).ToArray();
			this.empireIndex = Mathf.Min(GUILayout.Toolbar(this.empireIndex + 1, empireNames, "PopupWindow.ToolbarButton") - 1, empires - 1);
			EmpireTypeFlags empireType = this.empireIndex < 0 ? EmpireTypeFlags.NoEmpire : this.empireIndex < majorEmpires ? EmpireTypeFlags.MajorEmpire : EmpireTypeFlags.MinorEmpire;
			foreach (EditorTab tab in this.tabs)
			{
				tab.SetEmpireIndex(empireType, this.empireIndex, -1);
			}

			EditorTab currentTab = this.tabs[this.tabIndex];
			if ((currentTab.AllowedEmpireTypeFlags & empireType) != 0)
			{
				currentTab.Draw();
			}
			else
			{
				GUILayout.Label(currentTab.AllowedEmpireTypeFlags == EmpireTypeFlags.NoEmpire ? "The " + currentTab.Name + " tab edits no empire: pick No empire." : "Pick an empire that the " + currentTab.Name + " tab edits.");
			}

			GUILayout.EndVertical();
		}
	}
}
