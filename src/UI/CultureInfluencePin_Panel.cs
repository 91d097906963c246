/*
 * Culture influence panel that reparents itself under a CultureInfluencePin when attached,
 * refreshes its production and influence groups before recomputing its height, and clears the
 * society cursor's territory selection when closed.
 */
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CultureInfluencePin_Panel : BeliefInfluencePin_Panel
	{
		[NonSerialized]
		public CultureInfluencePin AttachedPin;

		[Header("Content")]
		[SerializeField]
		private CultureInfluencePin_CultureProductionGroup productionGroup;

		[SerializeField]
		private CultureInfluencePin_InfluenceGroup influenceGroup;

		public void AttachTo(CultureInfluencePin cultureInfluencePin, bool instant)
		{
			// Hides instantly and drops any previous pin before reparenting, so the panel follows
			// only the new pin.
			this.DetachIfNecessary(true);
			this.AttachedPin = cultureInfluencePin;
			base.transform.SetParent(cultureInfluencePin.transform);
			this.Show(instant);
		}

		public void DetachIfNecessary(bool instant)
		{
			this.Hide(instant);
			this.AttachedPin = null;
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			// Returns the influence items to the pool once the hide has finished.
			this.influenceGroup.Clear();
		}

		protected override void Refresh()
		{
			base.Refresh();
			this.productionGroup.Refresh();
			this.influenceGroup.Refresh();
			// Height is recomputed after both groups refresh, because their visibility and item
			// count change the content.
			this.RefreshHeight();
		}

		/// <summary>
		/// Closing deselects the territory by setting index -1 on the current cursor, cast to
		/// SocietyCursor.
		/// </summary>
		protected override void OnClose()
		{
			(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SocietyCursor).SetSelectedTerritoryIndex(-1);
		}
	}
}
