/*
 * Drives the technology screen's era header: a row of era toggles, a label with a background for
 * the current era, and previous/next buttons. DoPostLoad stores the client and creates six toggles
 * up front. Bind adds toggles if there are more eras, binds one toggle per era position and hides
 * the rest. SetEra redraws the label, turns on only the matching toggle and enables an arrow only
 * when a visible neighbouring era exists. Toggle switches and arrow clicks are passed on to the
 * client, so DoPostLoad must run before any of them fire; PreUnload detaches the toggle handlers.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_EraHeader : UIComponent
	{
		/// <summary>
		/// Toggles created by DoPostLoad, so Bind only has to create more when there are more than
		/// six eras.
		/// </summary>
		private const int ReservedEraTogglesCount = 6;

		[Header("Era Header")]
		[SerializeField]
		private UILabel eraLabel;

		[SerializeField]
		private UIImage eraLabelBackground;

		[SerializeField]
		private UIShowable eraLabelShowable;

		[SerializeField]
		private UITransform eraTogglesTable;

		[SerializeField]
		private TechnologyScreen_EraToggle eraToggleSample;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton previousEraButton;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton nextEraButton;

		/// <summary>
		/// Toggle pool under eraTogglesTable, index-aligned with era positions; it can be longer
		/// than the current era count, and Bind hides the surplus.
		/// </summary>
		private TechnologyScreen_EraToggle[] allEraToggles;

		private ITechnologyScreen client;

		public IEnumerator DoPostLoad(ITechnologyScreen client)
		{
			this.client = client;

			yield return DoReserveEraToggles(ReservedEraTogglesCount);
		}

		public void PreUnload()
		{
			// The null check lets PreUnload run even if no toggles were ever reserved.
			for (int i = allEraToggles?.Length ?? 0, j = 0; j < i; j++)
			{
				allEraToggles[j].Switch -= EraToggle_Switch;
			}
			allEraToggles = null;
			client = null;
		}

		public void Bind(TechnologyScreen.TechnologicalEraPosition[] allTechnologyEraPositions)
		{
			// The pool only grows here, synchronously; e.g. 8 eras against 6 reserved toggles
			// creates 2 more and hooks only those 2.
			ReserveEraToggles(allTechnologyEraPositions.Length);

			int count = allTechnologyEraPositions.Length;
			int index = 0;

			for (; index < count; index++)
			{
				allEraToggles[index].Bind(allTechnologyEraPositions[index], index);
			}
			// index carries on from count, so with 6 eras and an 8-toggle pool, toggles 6 and 7
			// are unbound and hidden.
			for (int i = allEraToggles.Length; index < i; index++)
			{
				allEraToggles[index].Unbind();
			}
		}

		public void Unbind()
		{
			// Needs allEraToggles to have been filled by DoPostLoad or Bind first.
			int i = allEraToggles.Length;
			for (int j = 0; j < i; j++)
			{
				allEraToggles[j].Unbind();
			}
		}

		public void Refresh()
		{
			TechnologicalEraInfo[] allTechnologicalEraInfo = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo;

			// Indexes toggles with the snapshot's era index, so the pool must be at least as long
			// as the snapshot's era array.
			int count = allTechnologicalEraInfo.Length;
			for (int i = 0; i < count; i++)
			{
				allEraToggles[i].Refresh(allTechnologicalEraInfo[i]);
			}
		}

		public void SetEra(int index, bool instant = false)
		{
			TechnologicalEraInfo[] allTechnologicalEraInfo = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologicalEraInfo;

			// The label is hidden at once and shown again after its content changes; instant only
			// controls whether that show is animated.
			eraLabelShowable.Hide(true);

			UIMapper uiMapper = Utils.DataUtils.GetUIMapper(allTechnologicalEraInfo[index].EraDefinitionName);
			if (uiMapper != null)
			{
				// Replacing spaces with line breaks puts each word of the localized title on its
				// own line.
				eraLabel.Text = Utils.TextUtils.Localize(uiMapper.Title).Replace(" ", Environment.NewLine);
				eraLabelBackground.Texture = uiMapper.GetImage(DataUtils.ImageSize.TechnologyScreenHeaderBackground);
				// The background is drawn only when the mapper supplied a defined texture.
				eraLabelBackground.enabled = eraLabelBackground.TextureRef.IsDefined;
			} else {
				// With no mapper, the label shows error text built from the raw era name and the
				// background is hidden.
				eraLabel.Text = Utils.TextUtils.ErrorText(allTechnologicalEraInfo[index].EraDefinitionName.ToString());
				eraLabelBackground.enabled = false;
			}

			eraLabelShowable.Show(instant);

			// Only the toggle at index is turned on; an index past the pool leaves every toggle
			// off.
			for (int i = 0; i < allEraToggles.Length; i++)
			{
				allEraToggles[i].State = (i == index);
			}

			// An arrow is interactive only when the neighbouring era exists and its toggle is
			// visible. At index 0, previous is disabled; next is disabled when era index+1 has no
			// displayed technology items, because EraToggle.Bind hid that toggle.
			previousEraButton.UITransform.InteractiveSelf = (index > 0 && allEraToggles[index - 1].UITransform.VisibleSelf);
			nextEraButton.UITransform.InteractiveSelf = (index < allTechnologicalEraInfo.Length - 1 && allEraToggles[index + 1].UITransform.VisibleSelf);
		}

		public void SetEraBlibsTableInterative(bool active)
		{
			eraTogglesTable.InteractiveSelf = active;
		}

		/// <summary>
		/// The buttons are loaded before base.Load and subscribed after it; Unload removes the
		/// handlers before base.Unload.
		/// </summary>
		protected override void Load() {
			previousEraButton.LoadIfNecessary();
			nextEraButton.LoadIfNecessary();
			base.Load();
			previousEraButton.LeftClick += PreviousEraButton_LeftClick;
			nextEraButton.LeftClick += NextEraButton_LeftClick;
		}

		protected override void Unload()
		{
			previousEraButton.LeftClick -= PreviousEraButton_LeftClick;
			nextEraButton.LeftClick -= NextEraButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Coroutine form of ReserveEraToggles; it waits for DoReserveChildren to finish before
		/// reading the children back.
		/// </summary>
		private IEnumerator DoReserveEraToggles(int reservedCount)
		{
			int initialLength = allEraToggles?.Length ?? 0;
			if (reservedCount > initialLength)
			{
				yield return eraTogglesTable.DoReserveChildren(reservedCount, eraToggleSample.transform);
				// All toggle children are read again, but only those from initialLength on get the
				// Switch handler, so older toggles are not subscribed twice. A request for fewer
				// toggles than exist does nothing.
				allEraToggles = eraTogglesTable.GetComponentsInChildren<TechnologyScreen_EraToggle>();

				for (int i = initialLength; i < reservedCount; i++)
				{
					allEraToggles[i].Switch += EraToggle_Switch;
				}
			}
		}

		private void ReserveEraToggles(int reservedCount)
		{
			int initialLength = allEraToggles?.Length ?? 0;
			if (reservedCount > initialLength)
			{
				eraTogglesTable.ReserveChildren(reservedCount, eraToggleSample.transform);
				allEraToggles = eraTogglesTable.GetComponentsInChildren<TechnologyScreen_EraToggle>();

				for (int i = initialLength; i < reservedCount; i++)
				{
					allEraToggles[i].Switch += EraToggle_Switch;
				}
			}
		}

		private void EraToggle_Switch(int index, bool value)
		{
			// Acts only when a toggle turns on and has a bound index (it is -1 before Bind);
			// switching off is ignored.
			if ((index >= 0) & value)
			{
				SetEra(index);
				client.MoveToEra(index);
			}
		}

		private void PreviousEraButton_LeftClick(Cyrotor.UI.Interactables.IUIButton source)
		{
			// The click is reported to the tutorial controller before the client is asked to
			// change era.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref previousEraButton.Stamp);
			client.MoveToPreviousEra();
		}

		private void NextEraButton_LeftClick(Cyrotor.UI.Interactables.IUIButton source)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref nextEraButton.Stamp);
			client.MoveToNextEra();
		}
	}
}
