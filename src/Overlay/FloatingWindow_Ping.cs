/*
 * Debug overlay window for pings. Once the presentation has started and the sandbox snapshot
 * exists, it starts the ping snapshot with the OverlayAny flag and stops it again when the window
 * is hidden. After that snapshot has refreshed, each draw renders three sections: a toolbox that
 * picks a ping content and target filter and opens or closes the ping cursor, a table of the local
 * empire's ping index per content, and a scrollable list of live pings. The list offers Locate,
 * Ack and Destroy actions; Ack and Destroy post sandbox orders. The chosen content and target
 * indices live in this window: they are pushed to an active PingCursor when changed, or passed in
 * when a new cursor is opened.
 */
using System;
using Cyrotor;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Snapshots = Cyrotor.Mercury.Interop.Snapshots;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_Ping : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		/// <summary>
		/// Awake replaces this enum-derived list with a three-entry array, so the content grid only
		/// offers the PingContent values 0, 1 and 2.
		/// </summary>
		private string[] pingContentNames = System.Enum.GetNames(typeof(Cyrotor.Mercury.Interop.PingContent));

		/// <summary>
		/// The grid index is cast straight back to PingTargetFilter, so the labels match the values
		/// only while that enum runs 0, 1, 2… in declaration order.
		/// </summary>
		private string[] pingTargetNames = System.Enum.GetNames(typeof(Cyrotor.Mercury.Interop.PingTargetFilter));

		/// <summary>
		/// Index cast to PingContent; starts on value 1 rather than 0.
		/// </summary>
		private int currentContentIndex = 1;

		private int currentTargetIndex = 0;

		/// <summary>
		/// Scroll offset of the ping list, kept across frames so the list does not jump back to the
		/// top.
		/// </summary>
		private Vector2 scrollPosition;

		/// <summary>
		/// Shared width for every column header and cell, which keeps the header row aligned with
		/// the data rows.
		/// </summary>
		private const int NumberLabelWidth = 100;

		private const int PositionLabelWidth = 100;

		protected override void Awake()
		{
			base.Awake();

			// Each label is built from the PingContent value i itself, so grid index i always maps
			// back to the value it names.
			this.pingContentNames = new string[3];
			for (int i = 0; i < this.pingContentNames.Length; i++)
			{
				this.pingContentNames[i] = ((Cyrotor.Mercury.Interop.PingContent)i).ToString();
			}
		}

		protected override void OnBecomeInvisible()
		{
			// Stops with the same OverlayAny flag used to start it, so the next draw after the
			// window reappears starts the snapshot afresh. The null test covers hiding the window
			// before any snapshot set exists.
			base.OnBecomeInvisible();

			// Stop snapshot when window is closed
			if (Cyrotor.Mercury.Interop.Snapshots.PingSnapshot != null)
			{
				Cyrotor.Mercury.Interop.Snapshots.PingSnapshot.Stop(Cyrotor.Mercury.Interop.PingSnapshot.ActivationFlags.OverlayAny);
			}
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			if (!base.IsVisible)
			{
				return;
			}

			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			if (!Presentation.Presentation.HasBeenStarted)
			{
				using (GUILayout.VerticalScope verticalScope = new GUILayout.VerticalScope("Widget.ClientArea", Array.Empty<GUILayoutOption>()))
				{
					GUILayout.Label("Waiting for the presentation...");
				}

				return;
			}

			// A non-null sandbox snapshot is taken as the sign that the snapshot set is ready;
			// PingSnapshot is used without its own null test from here on.
			if (Snapshots.SandboxSnapshot == null)
			{
				using (GUILayout.VerticalScope verticalScope = new GUILayout.VerticalScope("Widget.ClientArea", Array.Empty<GUILayoutOption>()))
				{
					GUILayout.Label("Waiting for snapshots...");
				}

				return;
			}

			// Start snapshot
			if (!Snapshots.PingSnapshot.IsActive(Cyrotor.Mercury.Interop.PingSnapshot.ActivationFlags.OverlayAny))
			{
				// The frame that starts the snapshot draws nothing. Later frames wait for the
				// first refresh, so PresentationData is never read before it has been filled.
				Snapshots.PingSnapshot.Start(Cyrotor.Mercury.Interop.PingSnapshot.ActivationFlags.OverlayAny);
				return;
			}

			if (!Snapshots.PingSnapshot.HasBeenRefreshedSinceStarted)
			{
				return;
			}

			using (GUILayout.VerticalScope verticalScopeClientArea = new GUILayout.VerticalScope("Widget.ClientArea", new[] { GUILayout.ExpandWidth(true) }))
			{
				this.DisplayToolbox();
				this.DisplayLocalEmpirePings();
				this.DisplayCurrentPingList();
			}
		}

		private void DisplayToolbox()
		{
			// Null whenever the current cursor is not a PingCursor; the grids then only record the
			// choice for the next Open.
			PingCursor pingCursor = (Presentation.Presentation.PresentationCursorController.CurrentCursor as PingCursor);

			using (GUILayout.HorizontalScope contentRowScope = new GUILayout.HorizontalScope( Array.Empty<GUILayoutOption>()))
			{
				GUILayout.Label("Ping content:");
				int newContentIndex = GUILayout.SelectionGrid(this.currentContentIndex, this.pingContentNames, this.pingContentNames.Length);
				// The cursor is written only when the selection changes. A cursor whose values
				// differ keeps them until the user picks another entry.
				if (newContentIndex != this.currentContentIndex)
				{
					this.currentContentIndex = newContentIndex;
					if (pingCursor != null)
					{
						pingCursor.PingContent = (Cyrotor.Mercury.Interop.PingContent)this.currentContentIndex;
					}
				}
			}

			using (GUILayout.HorizontalScope targetRowScope = new GUILayout.HorizontalScope( Array.Empty<GUILayoutOption>()))
			{
				GUILayout.Label("Ping target:");
				int newTargetIndex = GUILayout.SelectionGrid(this.currentTargetIndex, this.pingTargetNames, this.pingTargetNames.Length);
				if (newTargetIndex != this.currentTargetIndex)
				{
					this.currentTargetIndex = newTargetIndex;
					if (pingCursor != null)
					{
						pingCursor.PingTargetFilter = (Cyrotor.Mercury.Interop.PingTargetFilter)this.currentTargetIndex;
					}
				}
			}
			
			if (pingCursor == null)
			{
				if (GUILayout.Button("Open Ping cursor"))
				{
					// Opening with the window's current indices keeps the cursor and the grids in
					// step from the start.
					Presentation.Presentation.PresentationCursorController.ChangeToPingCursor((Cyrotor.Mercury.Interop.PingContent)this.currentContentIndex, (Cyrotor.Mercury.Interop.PingTargetFilter)this.currentTargetIndex);
				}
			}
			else
			{
				if (GUILayout.Button("Close Ping cursor"))
				{
					pingCursor.Back();
				}
			}
		}

		private void DisplayLocalEmpirePings()
		{
			GUILayout.Label("LocalEmpire pings:", GUILayout.Width(NumberLabelWidth));

			using (GUILayout.HorizontalScope scope = new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>()))
			{
				GUILayout.Label("Content", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("PingIndex", GUILayout.Width(NumberLabelWidth));
				GUILayout.FlexibleSpace();
			}

			// Display all the ping of the local empire (indexed by content type)
			PingSnapshot.Data pingSnapshotData = Snapshots.PingSnapshot.PresentationData;
			// One row per entry of PingIndexPerContent. The array position is cast to PingContent
			// for the label, so row 0 is content value 0.
			for (int contentIndex = 0; contentIndex < pingSnapshotData.PingIndexPerContent.Length; ++contentIndex)
			{
				uint pingIndex = pingSnapshotData.PingIndexPerContent[contentIndex];

				using (GUILayout.HorizontalScope scope = new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>()))
				{
					GUILayout.Label(((Cyrotor.Mercury.Interop.PingContent)contentIndex).ToString(), GUILayout.Width(NumberLabelWidth));
					GUILayout.Label(pingIndex.ToString(), GUILayout.Width(NumberLabelWidth));
					GUILayout.FlexibleSpace();
				}
			}
		}

		private void DisplayCurrentPingList()
		{
			GUILayout.Label("Pings list:", GUILayout.Width(NumberLabelWidth));

			using (GUILayout.HorizontalScope scope = new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>()))
			{
				GUILayout.Label("SenderIndex", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("Position", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("Content", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("TargetEmpireBits", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("AcknowledgeBy", GUILayout.Width(NumberLabelWidth));
				GUILayout.Label("Actions", GUILayout.Width(NumberLabelWidth));
				GUILayout.FlexibleSpace();
			}

			PingSnapshot.Data pingSnapshotData = Snapshots.PingSnapshot.PresentationData;
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// One bit per empire. For example, empire index 3 gives 1 << 3 = 8 (binary 1000),
			// which is tested below against the target and acknowledge masks.
			int localEmpireBit = 1 << localEmpireIndex;

			scrollPosition = GUILayout.BeginScrollView(scrollPosition);

			// For each Ping description
			for (int pingIndex = 0; pingIndex < pingSnapshotData.Pings.Length; ++pingIndex)
			{
				PingInfo pingInfo = pingSnapshotData.Pings.Data[pingIndex];

				// Entries with a negative PoolAllocationIndex get no row. The loop index is still
				// the ping index sent in the orders, not the pool index.
				if (pingInfo.PoolAllocationIndex < 0)
				{
					continue;
				}

				using (GUILayout.HorizontalScope scope = new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>()))
				{
					GUILayout.Label(pingInfo.SourceEmpireIndex.ToString(), GUILayout.Width(NumberLabelWidth));

					// Display the position of the last Ping of this type
					WorldPosition position = new WorldPosition(pingInfo.TileIndex);
					GUILayout.Label(position.ToString(), GUILayout.Width(NumberLabelWidth));

					GUILayout.Label(pingInfo.PingContent.ToString(), GUILayout.Width(NumberLabelWidth));
					// Masks shown in base 2. For example, 5 prints as "101", meaning empires 0 and
					// 2.
					GUILayout.Label(System.Convert.ToString(pingInfo.TargetEmpireBits, 2), GUILayout.Width(NumberLabelWidth));
					GUILayout.Label(System.Convert.ToString(pingInfo.AcknowlegdeEmpireBits, 2), GUILayout.Width(NumberLabelWidth));

					// Locate and Ack appear only when the local empire is targeted and has not yet
					// acknowledged. For example, with target 101, ack 001 and local empire 2 (bit
					// 100), the ping is targeted and not acknowledged, so both buttons show.
					if (((pingInfo.TargetEmpireBits & localEmpireBit) != 0)
						&& ((pingInfo.AcknowlegdeEmpireBits & localEmpireBit) == 0))
					{
						if (GUILayout.Button("Locate"))
						{
							Presentation.Presentation.PresentationCameraController.FocusCameraAt(position);
						}

						if (GUILayout.Button("Ack"))
						{
							SandboxManager.PostOrder(new OrderAcknowledgePing() { PingIndex = pingIndex });
						}
					}

					// Thanks to short-circuit &&, the Destroy button is not even drawn for pings
					// sent by other empires.
					if (pingInfo.SourceEmpireIndex == localEmpireIndex && GUILayout.Button("Destroy"))
					{
						SandboxManager.PostOrder(new OrderDestroyPing() { PingIndex = pingIndex });
					}

					GUILayout.FlexibleSpace();
				}
			}

			// Closes the scroll view opened before the loop; the loop's continue skips only single
			// rows, so this pairing always holds.
			GUILayout.EndScrollView();
		}
	}
}
