/*
 * Floating overlay window that lists every slot of the current session in a fixed-width table.
 * Each slot can show optional avatar fragment lines and has a button that assigns a random
 * available persona. The session service is fetched lazily, and the session is cast to a slot
 * controller and enumerated. Any slot change made while drawing is committed once, after the loop.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_SessionSlots : FloatingWindow
	{
		private Vector2 scroll = Vector2.zero;

		/// <summary>
		/// Reused buffer for the persona listing; it is cleared before each fill so old entries
		/// never mix with new ones.
		/// </summary>
		private ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> availablePersonae = new ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona>();

		/// <summary>
		/// Column widths indexed by position. The header and the row drawing read the same entries,
		/// so the header lines up with each row's cells.
		/// </summary>
		private static readonly float[] ColumnsLength = new float[]
		{
			40f,
			200f,
			300f,
			60f,
			60f,
			60f,
			60f,
			100f,
			60
		};

		private ISessionService sessionService;

		private bool showAvatarFragments;

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			if (sessionService != null)
			{
				if (sessionService.Session != null)
				{
					showAvatarFragments = GUILayout.Toggle(showAvatarFragments, "Show avatar fragments");
					scroll = GUILayout.BeginScrollView(scroll);
					DrawSessionSlotHeader();
					// The session is cast without a check, so it must implement the slot
					// controller interface or this line throws.
					ISessionSlotController controller = (ISessionSlotController)sessionService.Session;
					bool dirty = false;
					foreach (SessionSlot slot in controller)
					{
						// The |= keeps dirty true once any slot reports a change, so a change in,
						// say, slot 3 still leads to a single commit for all slots.
						dirty |= DrawSessionSlot(slot);
					}
					if (dirty)
					{
						controller.Commit(SessionSlotCommitOptions.None);
					}
					GUILayout.EndScrollView();
				}
				else
				{
					GUILayout.Label("Waiting for the session...");
				}
			}
			else
			{
				GUILayout.Label("Waiting for the session service...");
				// The service is looked up only on Repaint, so the new branch first appears at the
				// next Layout pass and both passes of one frame draw the same controls.
				if (Event.current.type == EventType.Repaint)
				{
					sessionService = Services.GetService<ISessionService>();
				}
			}
			GUILayout.EndVertical();
		}

		private static void DrawSessionSlotHeader()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("#", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[0]));
			GUILayout.Label("Net ID", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[1]));
			GUILayout.Label("Faction", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[2]));
			GUILayout.Label("GameDifficulty", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[2]));
			GUILayout.Label("IsHuman", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[3]));
			GUILayout.Label("IsLocked", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[4]));
			GUILayout.Label("IsAlive", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[5]));
			GUILayout.Label("IsReady", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[6]));
			GUILayout.Label("Persona", "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[7]));
			GUILayout.Label(string.Empty, "PopupWindow.Toolbar", GUILayout.Width(ColumnsLength[8]));
			GUILayout.EndHorizontal();
		}

		private bool DrawSessionSlot(SessionSlot sessionSlot)
		{
			bool dirty = false;
			bool randomPersona = false;

			GUILayout.BeginHorizontal();
			GUILayout.Label(sessionSlot.Index.ToString(), GUILayout.Width(ColumnsLength[0]));
			GUILayout.Label((sessionSlot.AssignedUser != null) ? sessionSlot.AssignedUser.NetworkIdentifier.ToString() : string.Empty, GUILayout.Width(ColumnsLength[1]));
			GUILayout.Label(sessionSlot.FactionName.ToString(), GUILayout.Width(ColumnsLength[2]));
			GUILayout.Label(sessionSlot.GameDifficulty.ToString(), GUILayout.Width(ColumnsLength[2]));
			GUILayout.Label(sessionSlot.IsHuman.ToString(), GUILayout.Width(ColumnsLength[3]));
			GUILayout.Label(sessionSlot.IsLocked.ToString(), GUILayout.Width(ColumnsLength[4]));
			GUILayout.Label(sessionSlot.IsAlive.ToString(), GUILayout.Width(ColumnsLength[5]));
			GUILayout.Label(sessionSlot.IsReady.ToString(), GUILayout.Width(ColumnsLength[6]));
			GUILayout.Label(sessionSlot.PersonaSummary.PersonaContent.Name, GUILayout.Width(ColumnsLength[7]));
			// The button's result is kept and acted on only after the row and the fragment lines
			// are drawn.
			randomPersona = GUILayout.Button("RandomPersona", GUILayout.Width(ColumnsLength[8]));
			GUILayout.EndHorizontal();

			if (showAvatarFragments)
			{
				GUILayout.BeginVertical();
				// A null fragment array is shown as one notice line instead of an empty list.
				if (sessionSlot.AvatarSummary.ElementKeyBySlots is not null)
				{
					for (int i = 0; i < sessionSlot.AvatarSummary.ElementKeyBySlots.Length; i++)
					{
						GUILayout.Label("avatarFragment[" + i + "] = " + sessionSlot.AvatarSummary.ElementKeyBySlots[i]);
					}
				}
				else
				{
					GUILayout.Label("No avatar fragment.");
				}
				GUILayout.EndVertical();
			}

			if (randomPersona)
			{
				IPersonaListingService personaListingService = Services.GetService<IPersonaListingService>();
				availablePersonae.Clear();
				personaListingService.FillAvailablePersona(availablePersonae, true);
				// The index is seeded with the current frame count and bounded by 0 and the number
				// of personas just filled.
				int index = RandomHelper.Next(UnityEngine.Time.frameCount, 0, availablePersonae.Length);
				ref Cyrotor.Mercury.Persona.PersonaSummary personaSummary = ref availablePersonae.Data[index].PersonaSummary;
				// The slot's summary is read into a local, overwritten by CopyTo, then assigned
				// back through the property so the slot receives the new persona.
				Cyrotor.Mercury.Persona.PersonaSummary session = sessionSlot.PersonaSummary;
				personaSummary.CopyTo(ref session);
				sessionSlot.PersonaSummary = session;
				// Returning dirty makes the caller commit the session slots after this draw.
				dirty = true;
			}
			return dirty;
		}
	}
}
