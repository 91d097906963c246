/*
 * Background window whose title follows the presentation cursor. It shows the religion title for a
 * religion cursor and the society title for a society cursor. It hides the title for any other
 * cursor, or when no mapper was found. Titles come from a UI mapper loaded under the fixed name
 * ModeBackgroundWindow, and each cursor change marks the window dirty so it refreshes.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ModeBackgroundWindow : GameWindow
	{
		[SerializeField]
		private UILabel title;

		private ModeBackgroundWindowUIMapper uiMapper;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Cursor changes are listened to only between presentation start and shutdown.
			Presentation.Presentation.PresentationCursorController.CursorChange += PresentationCursorController_CursorChange;
		}

		public override void OnPresentationShuttingDown()
		{
			Presentation.Presentation.PresentationCursorController.CursorChange -= PresentationCursorController_CursorChange;
			base.OnPresentationShuttingDown();
		}

		protected override void Load()
		{
			base.Load();
			uiMapper = Utils.DataUtils.GetUIMapper<ModeBackgroundWindowUIMapper>(new StaticString("ModeBackgroundWindow"));
		}

		protected override void Unload()
		{
			uiMapper = null;
			base.Unload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			if (uiMapper != null)
			{
				title.UITransform.VisibleSelf = true;
				// Each matching branch returns early, so the hide at the end runs only when no
				// case applied.
				if (Presentation.Presentation.PresentationCursorController.CurrentCursor is ReligionCursor)
				{
					title.Text = uiMapper.ReligionConfig.Title;
					return;
				}
				if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseSocietyCursor)
				{
					title.Text = uiMapper.SocietyConfig.Title;
					return;
				}
			}
			title.UITransform.VisibleSelf = false;
		}

		private void PresentationCursorController_CursorChange(Presentation.Cursor cursor)
		{
			Dirtyfy();
		}
	}
}
