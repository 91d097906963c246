/*
 * Shows the selected major empire's money and influence stocks and lets the user type new values.
 * Each typed value is sent as a sandbox order through its Set button. Typed text is kept in fields
 * so it survives between frames.
 */
using UnityEngine;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Overlay.Scenario
{
	public class EmpireEditorTab : EditorTab
	{
		public override string Name
		{
			get
			{
				return "Empire";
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
		}

		public override void Stop()
		{
			base.Stop();
		}

		public override void Draw()
		{
			base.Draw();
			// Nothing is drawn until an empire is selected, since -1 would index outside
			// EmpireInfo.
			if (this.empireIndex < 0)
			{
				return;
			}
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			// Read by reference from the game snapshot, so the shown stock is the snapshot's
			// value, not the last typed one.
			ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[this.empireIndex];
			using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
			{
				GUILayout.Label(string.Format("MoneyStock: {0}", empireInfo.MoneyStock), new GUILayoutOption[0]);
				GUILayout.FlexibleSpace();
				this.moneyStockText = GUILayout.TextField(this.moneyStockText, new GUILayoutOption[]
				{
					GUILayout.Width(80f)
				});
				int moneyStock;
				// Set is enabled only when the text parses as an int. For example "12a" or an
				// empty field disables it, while "-5" parses and enables it. This keeps the 0 that
				// TryParse gives on failure from ever being posted.
				GUI.enabled = int.TryParse(this.moneyStockText, out moneyStock);
				if (GUILayout.Button("Set", "PopupWindow.ToolbarButton", new GUILayoutOption[]
				{
					GUILayout.Width(40f)
				}))
				{
					SandboxManager.PostOrder(new EditorOrderSetMoneyStock
					{
						EmpireIndex = this.empireIndex,
						MoneyStock = moneyStock
					});
				}
				// Restores the GUI so the next row's label and field are not drawn greyed out.
				GUI.enabled = true;
			}
			using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
			{
				GUILayout.Label(string.Format("InfluenceStock: {0}", empireInfo.InfluenceStock), new GUILayoutOption[0]);
				GUILayout.FlexibleSpace();
				this.influenceStockText = GUILayout.TextField(this.influenceStockText, new GUILayoutOption[]
				{
					GUILayout.Width(80f)
				});
				int influenceStock;
				// Same parsing rule as the money row: Set stays disabled until the text is a valid
				// int.
				GUI.enabled = int.TryParse(this.influenceStockText, out influenceStock);
				if (GUILayout.Button("Set", "PopupWindow.ToolbarButton", new GUILayoutOption[]
				{
					GUILayout.Width(40f)
				}))
				{
					SandboxManager.PostOrder(new EditorOrderSetInfluenceStock
					{
						EmpireIndex = this.empireIndex,
						InfluenceStock = influenceStock
					});
				}
				// Reset again so controls drawn after this tab stay enabled.
				GUI.enabled = true;
			}
		}

		private string moneyStockText = string.Empty;
		private string influenceStockText = string.Empty;
	}
}
