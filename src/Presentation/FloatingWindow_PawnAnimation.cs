/*
 * Debug overlay that shows animation debug text, either for the pawn under the mouse or for every
 * pawn of the unit under the battle cursor. Each draw refreshes the selection unless Lock is on,
 * in which case the stored pawn or unit is drawn again. The Pawn/Unit toggle switches which lookup
 * runs.
 */
using Cyrotor.Framework.Overlay;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation {
	public class FloatingWindow_PawnAnimation : FloatingWindow {
		private PresentationUnit selectedUnit;
		private PresentationPawn selectedPawn;
		private bool singlePawnMode;
		private bool lockSelection;

		protected override void OnDrawWindowClientArea(int instanceId) {
			using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Width(220f), GUILayout.Height(500f))) {
				GUILayout.BeginVertical();
				if (this.singlePawnMode) {
					this.selectedPawn = this.GetSelectedPawn();
					if (this.selectedPawn != null) {
						this.DrawPawn(this.selectedPawn, true);
					}
				} else {
					this.selectedUnit = this.GetSelectedUnit();
					if (this.selectedUnit != null) {
						this.DrawUnit(this.selectedUnit);
					}
				}
				GUILayout.EndVertical();
				GUILayout.FlexibleSpace();
				GUILayout.BeginHorizontal();
				// The toggle label shows the current mode, so it reads "Pawn" while single-pawn
				// mode is on.
				this.singlePawnMode = GUILayout.Toggle(this.singlePawnMode, this.singlePawnMode ? "Pawn" : "Unit");
				this.lockSelection = GUILayout.Toggle(this.lockSelection, "Lock");
				GUILayout.EndHorizontal();
			}
		}

		/// <summary>
		/// Pawns with empty debug text are skipped. In unit mode each block is headed by its
		/// formation row and column instead of the pawn's full string.
		/// </summary>
		private void DrawPawn(PresentationPawn pawn, bool useFullName) {
			string debugText = pawn.BuildAnimationDebugString();
			if (!string.IsNullOrEmpty(debugText)) {
				debugText = ((!useFullName) ? string.Format("Pawn [{0},{1}]:\n", pawn.FormationRow, pawn.FormationColumn) : pawn.ToString()) + debugText;
				GUILayout.Label(debugText);
			}
		}

		private void DrawUnit(PresentationUnit unit) {
			GUILayout.Label(unit.PresentationEntityHolder.name);
			int pawnIndex = 0;
			int count = unit.Pawns.Count;
			while (pawnIndex < count) {
				this.DrawPawn(unit.Pawns[pawnIndex], false);
				pawnIndex++;
			}
		}

		/// <summary>
		/// When locked, returns the stored unit. Otherwise it returns the unit of a
		/// BattleUnitCursor that has a battle unit, and null in every other case.
		/// </summary>
		private PresentationUnit GetSelectedUnit() {
			if (this.lockSelection) {
				return this.selectedUnit;
			}
			if (Presentation.PresentationCursorController != null) {
				BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
				if (battleUnitCursor != null && battleUnitCursor.BattleUnit != null) {
					return battleUnitCursor.BattleUnit.PresentationUnit;
				}
			}
			return null;
		}

		/// <summary>
		/// Casts a ray from the main camera, or from an object named Camera, through the mouse
		/// position. It takes the first hit whose collider has a PresentationPawn in its parents;
		/// the loop stops once one is found.
		/// </summary>
		private PresentationPawn GetSelectedPawn() {
			if (this.lockSelection) {
				return this.selectedPawn;
			}
			PresentationPawn result = null;
			Camera camera = Camera.main ?? GameObject.Find("Camera").GetComponent<Camera>();
			if (camera != null) {
				RaycastHit[] hits = UnityEngine.Physics.RaycastAll(camera.ScreenPointToRay(UnityEngine.Input.mousePosition));
				for (int i = 0; i < hits.Length; i++) {
					RaycastHit raycastHit = hits[i];
					if (result != null) {
						break;
					}
					result = raycastHit.collider.GetComponentInParent<PresentationPawn>();
				}
			}
			return result;
		}
	}
}
