/*
 * Draws a debug window that lists presentation choreography actions grouped by battle. Nothing is
 * listed until both the cursor controller and the battle report controller are started and not
 * shut down. A battle report cursor or a battle unit cursor picks the battle to show, and other
 * cursors reuse the last battle picked. If no battle has been picked, every battle is listed in
 * summary form. For each matching action container, a summary line is drawn, and the container
 * draws its own actions when a single battle is shown. The "Display Ended Actions" toggle is saved
 * in PlayerPrefs as 0 or 1.
 */
namespace Cyrotor.Mercury.Overlay
{
	using Cyrotor.Framework.Overlay;
    using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using UnityEngine;

	public class FloatingWindow_ChoreographyActions : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		#region FloatingWindow

		protected override void Awake()
		{
			base.Awake();
			// Starts from an empty style and sets only the serialized background texture, which is
			// tinted by backgroundColor while the list is drawn.
			this.guiStyle = new GUIStyle(GUIStyle.none);
			this.guiStyle.normal.background = this.background;
			this.toggleDisplayEnded = PlayerPrefs.GetInt("Cyrotor.Mercury.FloatingWindow_ChoreographyActions.ToggleDisplayEnded", 0) == 1;
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUILayout.BeginHorizontal();
			{
				bool before = this.toggleDisplayEnded;
				this.toggleDisplayEnded = GUILayout.Toggle(this.toggleDisplayEnded, "Display Ended Actions", "PopupWindow.Button");
				// PlayerPrefs is written only when the toggle changes, not on every draw.
				if (this.toggleDisplayEnded != before)
				{
					PlayerPrefs.SetInt("Cyrotor.Mercury.FloatingWindow_ChoreographyActions.ToggleDisplayEnded", this.toggleDisplayEnded ? 1 : 0);
				}
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();

			// The background color is saved here so it can be restored once the list has been
			// drawn.
			Color previousBackgroundColor = GUI.backgroundColor;
			GUI.backgroundColor = this.backgroundColor;
			GUILayout.BeginVertical(string.Empty, this.guiStyle, GUILayout.ExpandWidth(true));
			{
				if (Presentation.PresentationCursorController != null
					&& Presentation.PresentationCursorController.HasBeenStarted == true
					&& Presentation.PresentationCursorController.HasBeenShutdown == false
					&& Presentation.PresentationBattleReportController != null
					&& Presentation.PresentationBattleReportController.HasBeenStarted == true
					&& Presentation.PresentationBattleReportController.HasBeenShutdown == false)
				{
					Cyrotor.Mercury.Presentation.Cursor cursor = Presentation.PresentationCursorController.CurrentCursor;
					if (cursor != null)
					{
						// Defaults to the remembered battle, so a cursor that is not battle
						// related keeps showing the last battle.
						SimulationEntityGUID battleGUID = this.lastValidBattleGUID;
						bool drawSingleBattle = false;

						if (cursor is BattleReportCursor)
						{
							battleGUID = (cursor as BattleReportCursor).BattleGuid;
							drawSingleBattle = true;
						}
						else if (cursor is BattleUnitCursor)
						{
							battleGUID = (cursor as BattleUnitCursor).BattleGuid;
							drawSingleBattle = true;
						}
						else if (this.lastValidBattleGUID != SimulationEntityGUID.Zero)
						{
							drawSingleBattle = true;
						}

						this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.MinHeight(600));
						{
							if (drawSingleBattle == true)
							{
								this.lastValidBattleGUID = battleGUID;
								this.DrawBattleChoreographyActions(battleGUID);
							}
							else
							{
								GUILayout.Label("Select a battle to see Full Battle Choreography Actions.");
								// In the summary view, fullDraw is false, so each battle shows its
								// header and the per-attacker summary lines but not the individual
								// actions.
								System.Collections.Generic.List<PresentationBattle> battles = Presentation.PresentationBattleReportController.Battles;
								int battlesCount = battles.Count;
								for (int i = 0; i < battlesCount; i++)
								{
									battleGUID = battles[i].BattleGuid;
									this.DrawBattleChoreographyActions(battleGUID, false);
								}
							}
						}
						GUILayout.EndScrollView();
						GUILayout.Space(10f);
					}
					else
					{
						GUILayout.Label("Invalid Cursor.");
					}
				}
				else
				{
					GUILayout.Label("Waiting for the presentation cursor controller to be started...");
				}
			}
			GUILayout.EndVertical();
			GUI.backgroundColor = previousBackgroundColor;
		}

		private void DrawBattleChoreographyActions(SimulationEntityGUID battleGUID, bool fullDraw = true)
		{
			// The battle can be null. In that case the Locate button does nothing and the
			// DeltaTime line is skipped.
			PresentationBattle presentationBattle = Presentation.PresentationBattleReportController.GetBattle(battleGUID);

			GUILayout.BeginHorizontal();
			{
				GUILayout.Label($"Battle {battleGUID}", "PopupWindow.MonospacedLabel");
				if (GUILayout.Button("Locate", "PopupWindow.ToolbarButton", GUILayout.Width(60))
					&& presentationBattle != null)
				{
					Presentation.PresentationCameraController.CenterCameraAt(presentationBattle.AttackerPosition);
				}
			}
			GUILayout.EndHorizontal();
            if (presentationBattle != null)
            {
                GUILayout.Label($"DeltaTime {presentationBattle.DeltaTime}", "PopupWindow.MonospacedLabel");
            }

			// Every registered container is scanned and filtered by its BattleGUID. The container
			// that is drawn is the one returned for the attacker GUID, which is not necessarily
			// kvp.Value.
			foreach (System.Collections.Generic.KeyValuePair<SimulationEntityGUID, PresentationChoreographyActionContainer> kvp in Presentation.PresentationChoreographyController.PresentationChoreographyActions)
			{
				PresentationChoreographyActionContainer log = kvp.Value;
				if (log.BattleGUID != battleGUID)
				{
					continue;
				}

				SimulationEntityGUID attackerGUID = log.AttackerGUID;
				PresentationChoreographyActionContainer containerForAttacker = Presentation.PresentationChoreographyController.GetPresentationChoreographyActionContainer(attackerGUID);
				if (containerForAttacker == null)
				{
					GUILayout.Label("Invalid ActionContainer.");
					continue;
				}
				GUILayout.Label($"Attacker {attackerGUID}", "PopupWindow.MonospacedLabel");
				// Shows the action count, the lifetime and then creation, start and end times,
				// where end is start plus lifetime. For example, start 2.5 and lifetime 1.25 give
				// an end of 3.75. Each value shows at most two decimals.
				GUILayout.Label(string.Format("{0} choreography actions registered {1:0.##} [{2:0.##}/{3:0.##}/{4:0.##}.", containerForAttacker.ChoreographyActionCount, containerForAttacker.ChoreographyLifetime, containerForAttacker.ChoreographyCreationTime, containerForAttacker.ChoreographyStartTime, containerForAttacker.ChoreographyStartTime + containerForAttacker.ChoreographyLifetime));

				if (fullDraw == true)
				{
					// The toggle is passed on so the container decides whether ended actions are
					// drawn.
					containerForAttacker.OnDraw(this.toggleDisplayEnded);
				}
			}
		}

		#endregion

		[SerializeField]
		private Color backgroundColor;
		[SerializeField]
		private Texture2D background;

		private Vector2 scrollPosition;
		private GUIStyle guiStyle;
		private bool toggleDisplayEnded;
		/// <summary>
		/// Zero means no battle has been remembered yet, which selects the all-battles summary.
		/// </summary>
		private SimulationEntityGUID lastValidBattleGUID = SimulationEntityGUID.Zero;
	}
}
