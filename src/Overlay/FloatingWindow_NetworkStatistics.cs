/*
 * Shows Photon networking statistics in a floating window, either as a text table or as a
 * per-frame ticker graph drawn into a texture. Start launches a coroutine that waits for the
 * statistics service to be bound, and until then the client area stays empty. Each client-area
 * draw refreshes the shared photonNetworkingStatistics struct through the service and then renders
 * it in the current mode. A double click only records the next mode in changeDisplayMode, and
 * DrawWindow applies it before the base draw runs.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using static Cyrotor.Framework.Services;
using Cyrotor.Photon.Networking;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_NetworkStatistics : FloatingWindow
{
	/// <summary>
	/// Nested class hides UnityEngine.Color32 inside this window, so a bare Color32 means these
	/// palette entries and the Unity struct has to be written fully qualified.
	/// </summary>
	private static class Color32
	{
		public static UnityEngine.Color32 Background = new UnityEngine.Color32((byte)0, (byte)0, (byte)0, (byte)128);

		public static UnityEngine.Color32 Line = new UnityEngine.Color32((byte)byte.MaxValue, (byte)byte.MaxValue, (byte)byte.MaxValue, (byte)byte.MaxValue);

		public static UnityEngine.Color32 ActiveBackground = new UnityEngine.Color32((byte)0, (byte)128, (byte)0, (byte)128);

		public static UnityEngine.Color32 BandwidthSendBlocked = new UnityEngine.Color32((byte)128, (byte)0, (byte)0, (byte)128);

		public static UnityEngine.Color32 BufferOverflowSendBlocked = new UnityEngine.Color32((byte)byte.MaxValue, (byte)byte.MaxValue, (byte)0, (byte)byte.MaxValue);

		public static UnityEngine.Color32 KeepAlive = new UnityEngine.Color32((byte)96, (byte)64, (byte)96, (byte)128);
	}

	/// <summary>
	/// Count is not a mode that can be drawn; changeDisplayMode uses it to mean that no change is
	/// pending.
	/// </summary>
	private enum DisplayMode
	{
		Statistics,
		Ticker,
		Count
	}

	private IPhotonNetworkingStatisticsService photonNetworkingStatisticsService;

	private PhotonNetworkingStatistics photonNetworkingStatistics;

	/// <summary>
	/// Starts at the enum default, Statistics, not Count, so the first DrawWindow applies
	/// Statistics and sizes the window.
	/// </summary>
	private DisplayMode changeDisplayMode;

	private DisplayMode displayMode;

	private UnityEngine.Texture2D texture;

	public override void DrawWindow()
	{
		// Applying the pending mode here, before base.DrawWindow, resizes the window before the
		// client area is laid out; the field is then reset to Count so the resize happens once.
		if (changeDisplayMode != DisplayMode.Count)
		{
			ChangeDisplayMode(changeDisplayMode);
			changeDisplayMode = DisplayMode.Count;
		}
		base.DrawWindow();
	}

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		if (photonNetworkingStatisticsService != null)
		{
			// Fills the struct in place, so every branch below reads values from this same
			// refresh.
			photonNetworkingStatisticsService.Update(ref photonNetworkingStatistics);
			switch (displayMode)
			{
			case DisplayMode.Statistics:
			{
				DrawSingle("Average Bandwidth", photonNetworkingStatistics.AverageBandwidth.ToString());
				DrawSingle("#Messages in Queue", photonNetworkingStatistics.NumberOfMessagesInQueueLeftToBeSent.ToString());
				GUILayout.Space(6f);
				DrawDouble(string.Empty, "Sent", "Received", GUIStyle.none, "PopupWindow.Grid+Header");
				DrawDouble("#Messages", photonNetworkingStatistics.TotalNumberOfMessagesSent.ToString(), photonNetworkingStatistics.TotalNumberOfMessagesReceived.ToString());
				DrawDouble("#Bytes", photonNetworkingStatistics.TotalNumberOfBytesSent.ToString(), photonNetworkingStatistics.TotalNumberOfBytesReceived.ToString());
				break;
			}
			case DisplayMode.Ticker:
			{
				// Rebuilds the graph texture on every draw from the latest per-frame history.
				UpdateTexture();
				// Drawn one texture pixel per screen pixel, inset one pixel from the client area's
				// corner.
				UnityEngine.Rect position = new UnityEngine.Rect(1f, 1f, texture.width, texture.height);
				// Shifts the sampled horizontal range by LastFrame over the history length; for
				// example, LastFrame 30 with 120 frames gives 0.25, so sampling starts at column
				// 30.
				float uOffset = (float)photonNetworkingStatistics.LastFrame / (float)photonNetworkingStatistics.NumberOfBytesSentLastFrames.Length;
				UnityEngine.Rect texCoords = new UnityEngine.Rect(uOffset, 0f, 1f, 1f);
				GUI.DrawTextureWithTexCoords(position, texture, texCoords, alphaBlend: true);
				GUI.Label(position, photonNetworkingStatistics.AverageBandwidth.ToString(), "PopupWindow.Grid");
				break;
			}
			}
		}
		GUILayout.EndVertical();
		if (Event.current.type == EventType.MouseDown && Event.current.clickCount == 2)
		{
			// Modulo 2 alternates between Statistics and Ticker and never yields Count, so the
			// next DrawWindow always treats it as a pending change.
			changeDisplayMode = (DisplayMode)(((int)displayMode + 1) % 2);
		}
	}

	protected override void OnDrawWindowTitle(int instanceId)
	{
		// In Ticker mode the title bar is not drawn, leaving only the compact graph.
		if (displayMode != DisplayMode.Ticker)
		{
			base.OnDrawWindowTitle(instanceId);
		}
	}

	protected override IEnumerator Start()
	{
		yield return base.Start();
		// DoStart runs only after the base Start has finished.
		UnityCoroutine.StartCoroutine(this, DoStart);
	}

	/// <summary>
	/// Sets the mode and resizes both Width/Height and the window rect: 331x148 for the table,
	/// 130x130 for the ticker.
	/// </summary>
	private void ChangeDisplayMode(DisplayMode displayMode)
	{
		this.displayMode = displayMode;
		switch (this.displayMode)
		{
		case DisplayMode.Statistics:
		{
			UnityEngine.Rect windowPosition = WindowPosition;
			windowPosition.width = base.Width = 331f;
			windowPosition.height = base.Height = 148f;
			AdjustWindowRect(windowPosition);
			break;
		}
		case DisplayMode.Ticker:
		{
			UnityEngine.Rect windowPosition = WindowPosition;
			windowPosition.width = base.Width = 130f;
			windowPosition.height = base.Height = 130f;
			AdjustWindowRect(windowPosition);
			break;
		}
		}
	}

	private IEnumerator DoStart()
	{
		// Stores the service once it is bound; OnDrawWindowClientArea skips all drawing while the
		// field is still null.
		yield return Services.DoWaitForBindService(delegate(IPhotonNetworkingStatisticsService service)
		{
			photonNetworkingStatisticsService = service;
		});
	}

	private void DrawSingle(string label, string value)
	{
		using (new GUILayout.HorizontalScope())
		{
			GUILayout.Label(label, GUILayout.Width(160f));
			GUILayout.Label(value, GUILayout.Width(160f));
		}
	}

	private void DrawDouble(string label, string value1, string value2, GUIStyle labelStyle = null, GUIStyle valueStyle = null)
	{
		using (new GUILayout.HorizontalScope())
		{
			// When no styles are given, the label uses the header style and both values use the
			// grid style; the columns are 160, 80 and 80 wide.
			GUILayout.Label(label, labelStyle ?? "PopupWindow.Grid+Header", GUILayout.Width(160f));
			GUILayout.Label(value1, valueStyle ?? "PopupWindow.Grid", GUILayout.Width(80f));
			GUILayout.Label(value2, valueStyle ?? "PopupWindow.Grid", GUILayout.Width(80f));
		}
	}

	/// <summary>
	/// Plots one column per frame in a square texture, which is recreated only when the history
	/// length changes; pixel rows start at the bottom, so a larger value draws higher.
	/// </summary>
	private void UpdateTexture()
	{
		int frameCount = photonNetworkingStatistics.NumberOfBytesSentLastFrames.Length;
		if (texture == null || texture.width != frameCount)
		{
			texture = new UnityEngine.Texture2D(frameCount, frameCount, TextureFormat.RGBA32, 0, linear: true);
		}
		UnityEngine.Color32[] pixels = new UnityEngine.Color32[frameCount * frameCount];
		int previousHeight = 0;
		// For example, a PhotonBandwidth of 20000 with a FrameInterval of 50 gives 20000*50/1000/2
		// = 500, and that value maps to the full graph height.
		int halfFrameBudget = photonNetworkingStatistics.PhotonBandwidth * photonNetworkingStatistics.FrameInterval / 1000 / 2;
		for (int column = 0; column < frameCount; column++)
		{
			int bytesSent = photonNetworkingStatistics.NumberOfBytesSentLastFrames[column];
			// For example, 250 bytes with 120 frames and a budget of 500 gives 60, half the
			// height; 500 bytes or more is clamped to row 119.
			int barHeight = bytesSent * frameCount / halfFrameBudget;
			if (barHeight >= frameCount)
			{
				barHeight = frameCount - 1;
			}
			UnityEngine.Color32 background = Color32.Background;
			UnityEngine.Color32 belowLineBackground = Color32.Background;
			UnityEngine.Color32 line = Color32.Line;
			PhotonNetworkingStatistics.Flags flags = photonNetworkingStatistics.ReportedFlagsLastFrames[column];
			// Each later check overrides the earlier ones: flag 4 gives the keep-alive tint, any
			// bytes sent turn it green, flag 2 goes yellow and flag 1 red; only the two blocked
			// flags also colour below the line.
			if (((byte)flags & 4) == 4)
			{
				background = Color32.KeepAlive;
			}
			if (bytesSent != 0)
			{
				background = new UnityEngine.Color32((byte)0, (byte)128, (byte)0, (byte)128);
			}
			if (((byte)flags & 2) == 2)
			{
				background = (belowLineBackground = Color32.BufferOverflowSendBlocked);
				// Previous height is forced to the top as well, so in this column the line is a
				// single top-row point.
				previousHeight = (barHeight = frameCount - 1);
			}
			if (((byte)flags & 1) == 1)
			{
				background = (belowLineBackground = Color32.BandwidthSendBlocked);
				if (barHeight == 0)
				{
					// A blocked column with nothing sent is still drawn at full height, so it
					// stays visible.
					barHeight = frameCount - 1;
				}
			}
			// The line joins the previous column's height to this one; for example, 10 then 40
			// fills rows 0-9 with the lower colour, 10-40 with the line and 41 upward with the
			// background.
			int lowRow = Math.Min(previousHeight, barHeight);
			int highRow = Math.Max(previousHeight, barHeight);
			for (int i = 0; i < lowRow; i++)
			{
				pixels[i * frameCount + column] = belowLineBackground;
			}
			for (int j = lowRow; j <= highRow; j++)
			{
				pixels[j * frameCount + column] = line;
			}
			for (int k = highRow + 1; k < frameCount; k++)
			{
				pixels[k * frameCount + column] = background;
			}
			previousHeight = barHeight;
		}
		// Apply uploads the new pixels to the GPU so that the draw call shows them.
		texture.SetPixels32(pixels);
		texture.Apply();
	}
}
