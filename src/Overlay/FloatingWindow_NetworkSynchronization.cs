/*
 * Shows the network synchronization status of the current sandbox snapshot and lists each remote
 * peer with a colour swatch and user name. When this client is hosting, it can also request a
 * desynchronization report, tracked by a ticket from SandboxManager. Once the request succeeds,
 * the host can open the output folder and, if WinMerge was found when the window became visible,
 * compare the report files of the selected peers. The selection is kept as identifier strings in
 * differenceSelection, swatches are cached per colour, and lastMessage holds feedback from the
 * last compare attempt.
 */
using static Cyrotor.Diagnostics;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Overlay;
using static Cyrotor.Framework.Services;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_NetworkSynchronization : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	/// <summary>
	/// Widths of the swatch, name and checksum columns.
	/// </summary>
	private static readonly float[] ColumnsWidth = new float[3] { 20f, 175f, 250f };

	private UnityEngine.Vector2 scrollPosition;

	private PostRequestTicket networkDesynchronizationReportRequestTicket;

	/// <summary>
	/// Holds the ToString form of NetworkIdentifier, because TryShowDifferences also matches report
	/// file names against these strings.
	/// </summary>
	private HashSet<string> differenceSelection = new HashSet<string>();

	private string winMergeExecutableLocation;

	private string lastMessage;

	private Dictionary<Color, Texture> textureMap = new Dictionary<Color, Texture>();

	protected override void OnBecomeVisible()
	{
		base.OnBecomeVisible();
		// Resolved again each time the window is shown; a null value hides the Show Differences
		// button.
		winMergeExecutableLocation = global::Cyrotor.Framework.Path.GetFullPath("Public/WinMerge/WinMergeU.exe", FileLocation.Application);
		if (!File.Exists(winMergeExecutableLocation))
		{
			winMergeExecutableLocation = null;
		}
	}

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
		if (Snapshots.SandboxSnapshot == null || Snapshots.SandboxSnapshot.PresentationData == null)
		{
			GUILayout.Label("Waiting for a SandboxSnapshot...");
		}
		else
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Status", "PopupWindow.Grid+Header");
			// Plain Desynchronized is tinted with the debug colour and the file-related cases with
			// the error colour; the tint is reset to white right after the label.
			switch (Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus)
			{
			case NetworkSynchronizationStatus.Desynchronized:
				GUI.color = LogLevelColor.Debug;
				break;
			case NetworkSynchronizationStatus.DesynchronizedAndOutdatedFile:
			case NetworkSynchronizationStatus.DesynchronizedMissingFile:
			case NetworkSynchronizationStatus.DesynchronizedUnreadableFile:
				GUI.color = LogLevelColor.Error;
				break;
			}
			GUILayout.Label(Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus.ToString(), "PopupWindow.Grid", GUILayout.ExpandWidth(expand: true));
			GUI.color = Color.white;
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			ISessionService service = global::Cyrotor.Framework.Services.GetService<ISessionService>();
			if (Snapshots.SandboxSnapshot.PresentationData.RemoteSandboxReplicatedDataCount > 0)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(ColumnsWidth[0] + 4f);
				GUILayout.Label("Net ID", "PopupWindow.Grid+Header", GUILayout.Width(ColumnsWidth[1]));
				GUILayout.Label("Checksum", "PopupWindow.Grid+Header", GUILayout.ExpandWidth(expand: true));
				GUILayout.EndHorizontal();
				for (int i = 0; i < Snapshots.SandboxSnapshot.PresentationData.RemoteSandboxReplicatedDataCount; i++)
				{
					string text = string.Empty;
					RemoteSandboxReplicatedData remoteSandboxReplicatedData = Snapshots.SandboxSnapshot.PresentationData.RemoteSandboxReplicatedData[i];
					// The list ends at the first default identifier even if the count is larger,
					// the same rule TryShowDifferences applies with TakeWhile.
					if (remoteSandboxReplicatedData.NetworkIdentifier == default(NetworkIdentifier))
					{
						break;
					}
					ISessionSlotController sessionSlotController = (ISessionSlotController)service.Session;
					if (sessionSlotController == null)
					{
						// Closes the vertical group before the early return so that Begin and End
						// calls stay paired.
						GUILayout.EndVertical();
						return;
					}
					if (!sessionSlotController.TryGetSlot(remoteSandboxReplicatedData.NetworkIdentifier, out var sessionSlot))
					{
						// Peers that have no session slot are left out of the list.
						continue;
					}
					GUILayout.BeginHorizontal(GUILayout.ExpandWidth(expand: true));
					GUILayout.Label(GetTextureFromColorIndex(sessionSlot.ColorIndex), GUILayout.Width(ColumnsWidth[0]), GUILayout.Height(15f));
					if (Snapshots.SandboxSnapshot.PresentationData.GameServerIdentifier == remoteSandboxReplicatedData.NetworkIdentifier)
					{
						text = " (host)";
					}
					GUILayout.Label(sessionSlotController.GetSlot(remoteSandboxReplicatedData.NetworkIdentifier).UserName + text, "PopupWindow.Grid", GUILayout.Width(ColumnsWidth[1]));
					string checksumLabel = "No checksum available on retail";
					if (!service.Session.IsHosting)
					{
						GUILayout.Label(checksumLabel, "PopupWindow.Grid", GUILayout.ExpandWidth(expand: true));
					}
					else if (GUILayout.Toggle(differenceSelection.Contains(remoteSandboxReplicatedData.NetworkIdentifier.ToString()), checksumLabel, "PopupWindow.Grid", GUILayout.ExpandWidth(expand: true)))
					{
						differenceSelection.Add(remoteSandboxReplicatedData.NetworkIdentifier.ToString());
					}
					else
					{
						differenceSelection.Remove(remoteSandboxReplicatedData.NetworkIdentifier.ToString());
					}
					GUILayout.EndHorizontal();
				}
			}
			if (!service.Session.IsHosting)
			{
				// Everything below this point is for the host only; the group is closed before
				// returning.
				GUILayout.EndVertical();
				return;
			}
			if (Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus == NetworkSynchronizationStatus.Synchronized)
			{
				// A synchronized session disables the request button, and the waiting label as
				// well.
				GUI.enabled = false;
			}
			else
			{
				GUI.enabled = true;
			}
			GUILayout.Space(15f);
			// While a request is pending, a label replaces the button, so only one report request
			// is tracked at a time.
			if (networkDesynchronizationReportRequestTicket != null && !networkDesynchronizationReportRequestTicket.IsDone)
			{
				GUILayout.Label("Desynchronization report requested, waiting for response...");
			}
			else if (GUILayout.Button("Request Desynchronization Report"))
			{
				networkDesynchronizationReportRequestTicket = SandboxManager.PostAndTrackRequest(new RequestNetworkDesynchronizationReport());
				networkDesynchronizationReportRequestTicket.UponException(delegate(Exception exception)
				{
					Diagnostics.LogException(exception);
				});
			}
			// Opening the folder needs a successful request, because the output directory comes
			// from the request stored in the ticket's Billet.
			GUI.enabled = networkDesynchronizationReportRequestTicket != null && networkDesynchronizationReportRequestTicket.IsSuccessful;
			if (GUILayout.Button("Open Report Output Folder"))
			{
				RequestNetworkDesynchronizationReport requestNetworkDesynchronizationReport = networkDesynchronizationReportRequestTicket.Billet as RequestNetworkDesynchronizationReport;
				if (Directory.Exists(requestNetworkDesynchronizationReport.ReportOutputDirectory))
				{
					Process.Start(requestNetworkDesynchronizationReport.ReportOutputDirectory);
				}
			}
			// Re-enabled so the autosave reload button works in every state.
			GUI.enabled = true;
			if (GUILayout.Button("Reload last Autosave"))
			{
				SandboxManager.PostRequest(new RequestLoadLastAutoSave());
			}
			if (!string.IsNullOrEmpty(winMergeExecutableLocation))
			{
				// Showing differences also needs a successful report request.
				GUI.enabled &= networkDesynchronizationReportRequestTicket != null && networkDesynchronizationReportRequestTicket.IsSuccessful;
				if (GUILayout.Button("Show Differences"))
				{
					TryShowDifferences();
				}
				GUI.enabled = true;
			}
			if (!string.IsNullOrEmpty(lastMessage))
			{
				GUILayout.Label(lastMessage);
			}
		}
		GUILayout.EndVertical();
	}

	private Texture GetTextureFromColorIndex(int colorIndex)
	{
		// Falls back to white when the session is not this game's Session type; otherwise
		// colorIndex picks a major-empire colour from the current palette.
		global::Cyrotor.Mercury.Session.Session session = global::Cyrotor.Framework.Services.GetService<ISessionService>()?.Session as global::Cyrotor.Mercury.Session.Session;
		Color key = ((session != null) ? session.GetCurrentPalette().MajorEmpiresColors[colorIndex].PrimaryColor : Color.white);
		// Each distinct colour builds its 50x30 solid texture only once, and later calls reuse it
		// from textureMap.
		if (!textureMap.TryGetValue(key, out var value))
		{
			Texture2D texture2D = new Texture2D(50, 30);
			Color[] pixels = new Color[texture2D.height * texture2D.width];
			for (int i = 0; i < texture2D.GetPixels().Length; i++)
			{
				pixels[i] = key;
			}
			texture2D.SetPixels(pixels);
			texture2D.Apply();
			textureMap.Add(key, texture2D);
			value = texture2D;
		}
		return value;
	}

	private void TryShowDifferences()
	{
		// Cleared first, so a successful launch leaves no message behind.
		lastMessage = null;
		List<string> networkIdentifiers = new List<string>(differenceSelection);
		if (networkIdentifiers.Count == 0)
		{
			// An empty selection means comparing every listed peer, up to the first default
			// identifier.
			networkIdentifiers = Snapshots.SandboxSnapshot.PresentationData.RemoteSandboxReplicatedData.TakeWhile((RemoteSandboxReplicatedData r) => !(r.NetworkIdentifier == default(NetworkIdentifier))).Select((RemoteSandboxReplicatedData r) => r.NetworkIdentifier.ToString()).ToList();
		}
		RequestNetworkDesynchronizationReport requestNetworkDesynchronizationReport = networkDesynchronizationReportRequestTicket.Billet as RequestNetworkDesynchronizationReport;
		DirectoryInfo directoryInfo = new DirectoryInfo(requestNetworkDesynchronizationReport.ReportOutputDirectory);
		if (directoryInfo.Exists)
		{
			// A file matches when its name contains any selected identifier string.
			List<FileInfo> reportFiles = (from f in directoryInfo.GetFiles()
				where networkIdentifiers.Any((string s) => f.Name.Contains(s))
				select f).ToList();
			if (reportFiles.Count == 0)
			{
				lastMessage = "No matching files were found.";
			}
			else if (reportFiles.Count > 3)
			{
				lastMessage = "WinMerge cannot compare and show the differences for more that 3 files; please narrow the selection.";
			}
			else
			{
				// Each file's string form is quoted and prefixed with a space; two files a and b
				// give ` "a" "b"`.
				string phraseFileList = string.Join(string.Empty, reportFiles.Select((FileInfo s) => $" \"{s}\""));
				Process.Start(winMergeExecutableLocation, phraseFileList);
			}
		}
		else
		{
			lastMessage = "Report output directory '" + requestNetworkDesynchronizationReport.ReportOutputDirectory + "' does not exist.";
		}
	}
}
