/*
 * Presents an intrusive window for an unlocked faction evolution, showing the current era and the
 * star requirement for the next era. Bind reads the current empire's era, writes its numeral into
 * every header era label and fills the description. Each show resets the header: stars hidden, era
 * effect stopped and animator rewound. The animator plays when showing ends, and its named
 * triggers advance the numeral, start the era effect and reveal stars one by one. Either button
 * acknowledges the pending faction-evolution mandatory; one closes the window and the other opens
 * the empire screen on the faction choice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class UnlockedFactionEvolutionImmersiveWindow : IntrusiveWindow
	{
		protected override void Load()
		{
			// The buttons and animator are loaded ahead of base.Load so they are ready when the
			// handlers below are attached.
			this.closeButton.LoadIfNecessary();
			this.goToEmpireScreenButton.LoadIfNecessary();
			this.headerAnimator.LoadIfNecessary();
			base.Load();
			// The era labels are gathered once per load and cleared in Unload. SetEraIndex writes
			// to each of them.
			this.allHeaderEraLabels = this.allHeaderEraLabelsGroup.GetComponentsInChildren<UILabel>();
			this.closeButton.LeftClick += this.CloseButton_LeftClick;
			this.goToEmpireScreenButton.LeftClick += this.GoToEmpireScreenButton_LeftClick;
			this.headerAnimator.EventTrigger += this.HeaderAnimator_EventTrigger;
		}

		protected override void Unload()
		{
			this.headerAnimator.EventTrigger -= this.HeaderAnimator_EventTrigger;
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;
			this.goToEmpireScreenButton.LeftClick -= this.GoToEmpireScreenButton_LeftClick;
			this.allHeaderEraLabels = null;
			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			this.empireToggle.PostLoad(false, false);
			// Stars are reserved only on the first PostLoad. The array survives later unloads
			// because neither Unload nor PreUnload clears it.
			if (this.allHeaderStars == null)
			{
				// One star per entry in Triggers.Stars, so trigger index i maps to star i in
				// HeaderAnimator_EventTrigger. With 7 triggers there are 7 stars.
				this.allHeaderStarsGroup.ReserveChildren(UnlockedFactionEvolutionImmersiveWindow.Triggers.Stars.Length, this.headerStarSample.transform);
				this.allHeaderStars = this.allHeaderStarsGroup.GetComponentsInChildren<UIShowable>();
				this.HideAllHeaderStars();
			}

			// The tooltip text takes the reminder period as its localization parameter.
			closeButton.GetTooltip().Message = Utils.TextUtils.Localize("%UnlockedFactionEvolutionImmersiveWindowCloseButtonDescription",
				UnlockedFactionEvolutionReminderNotificationData.ReminderPeriod
			);
		}

		protected override void PreUnload()
		{
			this.empireToggle.PreUnload();
			base.PreUnload();
		}

		protected override void Bind(ref IntrusiveData data)
		{
			// The era comes from the current empire. currentEraIndex is kept so the Era trigger
			// can show the next numeral.
			int currentEmpireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			this.empireToggle.Refresh(currentEmpireIndex);
			EraDefinition currentEraDefinition = Utils.GameUtils.GetEraDefinitionFromEmpireIndex(currentEmpireIndex);
			this.currentEraIndex = currentEraDefinition.EraIndex;
			this.SetEraIndex(this.currentEraIndex);

			FixedPoint requirementForNextEra = currentEraDefinition.EraStarsCountEvolutionRequirement;
			// Fills slot 0 of the shared one-parameter buffer with both a float and a formatted
			// string of the requirement, right before Localize reads it.
			Utils.TextUtils.LocalizationParametersByLength[1][0] = new Cyrotor.Framework.Localization.LocalizedStringParameter
			{
				FloatValue = (float)requirementForNextEra,
				StringValue = requirementForNextEra.Format(),
			};
			this.descriptionLabel.Text = Utils.TextUtils.Localize("%UnlockedFactionEvolutionImmersiveWindowDescription",
				Utils.TextUtils.LocalizationParametersByLength[1]
			);
		}

		protected override void Unbind()
		{
			this.headerEraFx.StopUIFx();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.empireToggleFx.StartUIFx();
			// Every show restarts the header from its first frame with no stars and no era effect.
			// Play is called only in OnEndShow, after the show transition.
			this.headerEraFx.StopUIFx();
			this.headerAnimator.ResetToBeginning(true);
			this.HideAllHeaderStars();
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			this.headerAnimator.Play();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.empireToggleFx.StopUIFx();
		}

		private void SetEraIndex(int eraIndex)
		{
			// An index of 0 or less gives an empty numeral, and a positive one goes through
			// ToRoman. For example, Bind writes era 2, then the Era trigger writes 3.
			string eraNumeral = ((eraIndex > 0) ? Utils.FormatUtils.ToRoman(eraIndex) : string.Empty);
			int eraLabelCount = this.allHeaderEraLabels?.Length ?? 0;
			for (int eraLabelIndex = 0; eraLabelIndex < eraLabelCount; eraLabelIndex++)
			{
				this.allHeaderEraLabels[eraLabelIndex].Text = eraNumeral;
			}
		}

		private void HideAllHeaderStars()
		{
			int headerStarCount = this.allHeaderStars?.Length ?? 0;
			for (int headerStarIndex = 0; headerStarIndex < headerStarCount; headerStarIndex++)
			{
				UIShowable headerStar = this.allHeaderStars[headerStarIndex];
				// Hides instantly, without a transition.
				headerStar.Hide(true);
			}
		}

		private bool AnyVisibleHeaderStar()
		{
			// True as soon as one star is shown; false when there are no stars.
			int headerStarCount = this.allHeaderStars?.Length ?? 0;
			for (int headerStarIndex = 0; headerStarIndex < headerStarCount; headerStarIndex++)
			{
				if (this.allHeaderStars[headerStarIndex].Shown)
				{
					return true;
				}
			}
			return false;
		}

		private void GoToEmpireScreenButton_LeftClick(IUIButton source)
		{
			EmpireScreen empireScreen = WindowsUtils.GetWindow<EmpireScreen>();
			// The open method is set before showing so the empire screen opens on the next faction
			// choice.
			empireScreen.NextOpenMethod = EmpireScreen.OpenMethod.NextFactionChoice;
			WindowsUtils.ShowWindow(empireScreen);

			// The mandatory is acknowledged only if one is found. Both buttons do this, so leaving
			// the window either way acknowledges it.
			MandatoryUnlockedFactionEvolution mandatoryUnlockedFactionEvolution = WindowsUtils.MandatoriesController.FindMandatory<MandatoryUnlockedFactionEvolution>();
			if (mandatoryUnlockedFactionEvolution != null)
			{
				mandatoryUnlockedFactionEvolution.Acknowledge();
			}
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			RequestClosure();

			MandatoryUnlockedFactionEvolution mandatoryUnlockedFactionEvolution = WindowsUtils.MandatoriesController.FindMandatory<MandatoryUnlockedFactionEvolution>();
			if (mandatoryUnlockedFactionEvolution != null)
			{
				mandatoryUnlockedFactionEvolution.Acknowledge();
			}
		}

		private void HeaderAnimator_EventTrigger(UIAnimatorComponent source, StaticString trigger)
		{
			// Era advances the numeral by one and Era_Fx starts the era effect. Star_1 to Star_7
			// show the star at the matching index, for example Star_3 shows allHeaderStars[2]. Any
			// other trigger is ignored.
			if (trigger == UnlockedFactionEvolutionImmersiveWindow.Triggers.Era)
			{
				this.SetEraIndex(this.currentEraIndex + 1);
			}
			else if (trigger == UnlockedFactionEvolutionImmersiveWindow.Triggers.EraFx)
			{
				this.headerEraFx.StartUIFx();
			}
			else
			{
				int headerStarIndex = Array.IndexOf(UnlockedFactionEvolutionImmersiveWindow.Triggers.Stars, trigger);
				if (headerStarIndex >= 0)
				{
					// Shown with its transition, unlike the instant hide in HideAllHeaderStars.
					this.allHeaderStars[headerStarIndex].Show(false);
				}
			}
		}

		private static class Triggers
		{
			public static readonly StaticString Era = new StaticString("Era");

			public static readonly StaticString EraFx = new StaticString("Era_Fx");

			public static readonly StaticString[] Stars = new StaticString[7]
			{
				new StaticString("Star_1"),
				new StaticString("Star_2"),
				new StaticString("Star_3"),
				new StaticString("Star_4"),
				new StaticString("Star_5"),
				new StaticString("Star_6"),
				new StaticString("Star_7")
			};
		}

		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private EmpireToggle empireToggle;

		[SerializeField]
		private UIFxRenderer empireToggleFx;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UIButton goToEmpireScreenButton;

		[Header("Header animations")]
		[SerializeField]
		private UITransform allHeaderStarsGroup;

		[SerializeField]
		private UIShowable headerStarSample;

		private UIShowable[] allHeaderStars;

		[SerializeField]
		private UIAnimatorComponent headerAnimator;

		[SerializeField]
		private UITransform allHeaderEraLabelsGroup;

		private UILabel[] allHeaderEraLabels;

		[SerializeField]
		private UIFxRenderer headerEraFx;

		/// <summary>
		/// Stays -1 until Bind sets it from the current era.
		/// </summary>
		private int currentEraIndex = -1;
	}
}
