/*
 * Draws the diplomatic log of the current diplomatic cursor snapshot as text rows, one pass per
 * GUI event. It copies the entries from the snapshot's relation details into a local array. For
 * each entry it writes its index, its type and the initiator's moral delta. For three entry types
 * it adds a second line that reads DiplomaticParameter as a mood message, an action or a bought
 * resource.
 */
using System;
using Cyrotor;
using Cyrotor.Framework.Display;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_DiplomaticLog : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			if (Snapshots.DiplomaticCursorSnapshot == null)
			{
				return;
			}

			// Starting from an empty array means a snapshot with no entry list draws an empty
			// client area instead of stopping early.
			DiplomaticLogEntry[] diplomaticLogEntries = new DiplomaticLogEntry[0];
			if (Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.DiplomaticLogEntries != null)
			{
				Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.DiplomaticLogEntries.CopyTo(ref diplomaticLogEntries);
			}

			if (diplomaticLogEntries == null)
			{
				return;
			}

			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

			for (var i = 0; i < diplomaticLogEntries.Length; i++)
			{
				var diplomaticLogEntry = diplomaticLogEntries[i];
				GUILayout.Label(string.Format("Entry {0} | {1} | {2} Moral", i, diplomaticLogEntry.LogEntryType, diplomaticLogEntry.InitiatorMoralDelta));
				// DiplomaticParameter is one shared value whose meaning depends on LogEntryType,
				// so it is cast only inside the matching branch; other entry types get no second
				// line.
				if (diplomaticLogEntry.LogEntryType == DiplomaticLogEntryType.MoodChange)
				{
					GUILayout.Label(string.Format("Source {0}", (AIMoodMessage)diplomaticLogEntry.DiplomaticParameter));
				}
				else if (diplomaticLogEntry.LogEntryType == DiplomaticLogEntryType.LogAction)
				{
					GUILayout.Label(((DiplomaticAction)diplomaticLogEntry.DiplomaticParameter).ToString());
				}
				else if (diplomaticLogEntry.LogEntryType == DiplomaticLogEntryType.EmpireBoughtResource)
				{
					ResourceType type = (ResourceType)diplomaticLogEntry.DiplomaticParameter;
					GUILayout.Label(string.Format("Empire {0} bought {1}", diplomaticLogEntry.InitiatorEmpireIndex, type.ToString()));
				}
			}

			GUILayout.EndVertical();
		}
	}
}
