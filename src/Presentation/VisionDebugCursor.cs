/*
 * Debug cursor that grants vision around a clicked point. OnDraw shows an order picker and number
 * fields that are read each frame, and a left click posts a give-vision order with the current
 * values when "Give Vision" is picked.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Levels;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class VisionDebugCursor : Cursor
	{
		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public override void OnDraw()
		{
			base.OnDraw();
			// Index 1 is "Give Vision"; the vision fields are greyed out through GUI.enabled
			// unless it is picked, and GUI.enabled is set back to true before the layout ends.
			this.lastSelectedOrder = GUILayout.SelectionGrid(this.lastSelectedOrder, this.typeOfOrders, 3, Array.Empty<GUILayoutOption>());
			bool isGiveVisionSelected = this.lastSelectedOrder == 1;
			bool isRangeSelected = this.lastSelectedOrder == 2;
			GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
			GUI.enabled = isGiveVisionSelected;
			GUILayout.BeginVertical(Array.Empty<GUILayoutOption>());
			this.visionRange = VisionDebugCursor.IntField("Vision range:", this.visionRange);
			this.detectionRange = VisionDebugCursor.IntField("Detection range:", this.detectionRange);
			this.visionHeight = VisionDebugCursor.IntField("Vision height:", this.visionHeight);
			this.duration = VisionDebugCursor.IntField("Duration:", this.duration);
			GUILayout.EndVertical();
			GUI.enabled = isRangeSelected;
			GUILayout.BeginVertical(Array.Empty<GUILayoutOption>());
			this.range = VisionDebugCursor.IntField("Range:", this.range);
			GUILayout.EndVertical();
			GUI.enabled = true;
			GUILayout.EndHorizontal();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// Only left clicks with "Give Vision" picked post an order, and every click then
			// reaches the base class.
			if (mouseButton == MouseButton.Left && this.lastSelectedOrder == 1)
			{
				SandboxManager.PostOrder(new OrderGiveVisionAtPosition
				{
					WorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition,
					VisionRange = this.visionRange,
					DetectionRange = this.detectionRange,
					VisionHeight = this.visionHeight,
					Duration = this.duration
				});
			}
			base.OnClick(mouseButton);
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.EmpireShell, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
		}

		/// <summary>
		/// Draws a labelled text field and returns the typed number if it parses and is above 0,
		/// otherwise the old value. Example: with 8 shown, typing "0" or clearing the field returns
		/// 8, and because the field is redrawn from the returned value, the next frame shows 8
		/// again.
		/// </summary>
		private static int IntField(string title, int input)
		{
			GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
			GUILayout.Space(12f);
			GUILayout.Label(title, new GUILayoutOption[]
			{
				GUILayout.Width(50f)
			});
			GUILayout.Space(8f);
			int parsedValue;
			if (int.TryParse(GUILayout.TextField(input.ToString(), new GUILayoutOption[]
			{
				GUILayout.ExpandWidth(true)
			}), out parsedValue) && parsedValue > 0)
			{
				input = parsedValue;
			}
			GUILayout.EndHorizontal();
			return input;
		}

		private string[] typeOfOrders = new string[]
		{
			"None",
			"Give Vision"
		};

		private int lastSelectedOrder;

		/// <summary>
		/// Starting values, used until edited; IntField keeps each one above 0.
		/// </summary>
		private int visionRange = 8;

		private int detectionRange = 8;

		private int visionHeight = 20;

		private int duration = 2;

		private int range = 1;
	}
}
