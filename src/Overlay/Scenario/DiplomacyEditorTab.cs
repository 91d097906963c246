/*
 * Draws the scenario editor's diplomacy tab for major empires: each frame it lists every other
 * major empire with its current diplomatic state toward the selected empire, and posts a sandbox
 * order when one of the four state buttons is pressed. States are read from the game and diplomacy
 * snapshots' presentation data. The diplomacy snapshot is started for the selected empire on
 * Start, restarted when the selection changes, and stopped on Stop.
 */
using UnityEngine;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class DiplomacyEditorTab : EditorTab
	{
		public override string Name
		{
			get
			{
				return "Diplomacy";
			}
		}

		public override EmpireTypeFlags AllowedEmpireTypeFlags
		{
			get
			{
				return EmpireTypeFlags.MajorEmpire;
			}
		}

		public override void Start()
		{
			base.Start();
			// Uses the empire index already stored by SetEmpireIndex, so a selection made while
			// the tab was stopped takes effect here.
			Snapshots.ScenarioEditionDiplomacySnapshot.Start(this.empireIndex);
		}

		public override void Stop()
		{
			// Stop tolerates the snapshot being absent, unlike Start and Draw.
			if (Snapshots.ScenarioEditionDiplomacySnapshot != null)
			{
				Snapshots.ScenarioEditionDiplomacySnapshot.Stop();
			}
			base.Stop();
		}

		public override void Draw()
		{
			base.Draw();
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			// DiplomaticRelationInfos is indexed by the other empire's major-empire index, the
			// same index as the loop counter.
			ScenarioEditionDiplomacySnapshot.Data diplomacyData = Snapshots.ScenarioEditionDiplomacySnapshot.PresentationData;
			this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[0]);
			for (int i = 0; i < presentationData.NumberOfMajorEmpires; i++)
			{
				using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
				{
					// The selected empire's own row has no relation to show, so it is drawn greyed
					// out with no buttons.
					if (i == this.empireIndex)
					{
						GUI.enabled = false;
						GUILayout.Label(string.Format("Empire {0}", i), new GUILayoutOption[0]);
					}
					else
					{
						ref ScenarioEditionDiplomacySnapshot.DiplomaticRelationInfo relationInfo = ref diplomacyData.DiplomaticRelationInfos[i];
						bool isAtWar = relationInfo.DiplomaticStateType == DiplomaticStateType.War;
						bool isAtPeace = relationInfo.DiplomaticStateType == DiplomaticStateType.Peace;
						bool isAllied = relationInfo.DiplomaticStateType == DiplomaticStateType.Alliance;
						// Vassalage is split by who is liege: if the selected empire is liege, the
						// row empire is its vassal. Example: selected 0, row 2 in Vassalage with
						// LiegeEmpireIndex 0 gives the label "Vassal" and a disabled Vassal
						// button.
						bool isVassal = relationInfo.DiplomaticStateType == DiplomaticStateType.Vassalage && relationInfo.LiegeEmpireIndex == this.empireIndex;
						bool isLiege = relationInfo.DiplomaticStateType == DiplomaticStateType.Vassalage && relationInfo.LiegeEmpireIndex == i;
						// Both embargo states lock the relation, so all four buttons below are
						// disabled for that row.
						bool isLocked = relationInfo.DiplomaticStateType == DiplomaticStateType.CountBeforeEmbargo || relationInfo.DiplomaticStateType == DiplomaticStateType.RepairEmbargo;
						string stateLabel;
						if (isVassal || isLiege)
						{
							stateLabel = (isVassal ? "Vassal" : "Liege");
						}
						else
						{
							stateLabel = relationInfo.DiplomaticStateType.ToString();
						}
						// Re-enables the GUI here because the selected empire's row may have left
						// it disabled.
						GUI.enabled = true;
						GUILayout.Label(string.Format("Empire {0} : {1}", i, stateLabel), new GUILayoutOption[0]);
						GUILayout.FlexibleSpace();
						// Each button is disabled when the relation is already in that state; the
						// label still reads the snapshot, so it shows whatever the snapshot holds.
						GUI.enabled = (!isAtWar && !isLocked);
						if (GUILayout.Button("War", new GUILayoutOption[]
						{
							GUILayout.Width(60f)
						}))
						{
							SandboxManager.PostOrder(new EditorOrderForceWar
							{
								LeftEmpireIndex = this.empireIndex,
								RightEmpireIndex = i
							});
						}
						GUI.enabled = (!isAtPeace && !isLocked);
						if (GUILayout.Button("Peace", new GUILayoutOption[]
						{
							GUILayout.Width(60f)
						}))
						{
							SandboxManager.PostOrder(new EditorOrderForcePeace
							{
								LeftEmpireIndex = this.empireIndex,
								RightEmpireIndex = i
							});
						}
						GUI.enabled = (!isAllied && !isLocked);
						if (GUILayout.Button("Alliance", new GUILayoutOption[]
						{
							GUILayout.Width(60f)
						}))
						{
							SandboxManager.PostOrder(new EditorOrderForceAlliance
							{
								LeftEmpireIndex = this.empireIndex,
								RightEmpireIndex = i
							});
						}
						GUI.enabled = (!isVassal && !isLocked);
						if (GUILayout.Button("Vassal", new GUILayoutOption[]
						{
							GUILayout.Width(60f)
						}))
						{
							// The selected empire always becomes the liege and the row empire the
							// vassal; no button makes the selected empire a vassal.
							SandboxManager.PostOrder(new EditorOrderForceVassalToLiege
							{
								LiegeEmpireIndex = this.empireIndex,
								VassalEmpireIndex = i
							});
						}
					}
				}
			}
			GUILayout.EndScrollView();
		}

		protected override void OnEmpireIndexChanged()
		{
			// Only reached while the tab is started, because EditorTab.SetEmpireIndex calls this
			// just then.
			Snapshots.ScenarioEditionDiplomacySnapshot.Start(this.empireIndex);
		}

		private Vector2 scrollPosition;
	}
}
