/*
 * Shows an era-transition sequence. When the window is shown, every era-title, era-number and
 * culture-title label is filled with the previous era's data. When the evolving animation raises
 * its "Evolved" event, the labels are rewritten with the current era. The labels are collected
 * once in Load and released in Unload, and the animator event is hooked only while the window is
 * loaded. The visible area takes its height from BlackBarsWindow's VisibleHeight.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ArmyEvolvingSequenceWindow : UIWindow
	{
		/// <summary>
		/// Event name that the animator raises when the era should switch;
		/// EvolvingAnimator_EventTrigger compares incoming triggers against it.
		/// </summary>
		private static readonly StaticString EvolvedTrigger = new StaticString("Evolved");

		[SerializeField]
		private UITransform visibleGroup;

		[SerializeField]
		private UIShowable pastilleShowable;

		[SerializeField]
		private UITransform eraTitleLabelsGroup;

		/// <summary>
		/// Filled in Load from every UILabel under eraTitleLabelsGroup and set to null in Unload;
		/// the setters treat null as zero labels.
		/// </summary>
		[NonSerialized]
		private UILabel[] allEraTitleLabels;

		[SerializeField]
		private UITransform eraNumberLabelsGroup;

		[NonSerialized]
		private UILabel[] allEraNumberLabels;

		[SerializeField]
		private UITransform cultureTitleLabelsGroup;

		[NonSerialized]
		private UILabel[] allCultureTitleLabels;

		[SerializeField]
		private UIAnimatorComponent evolvingAnimator;

		/// <summary>
		/// Only starts the animation; the labels switch to the new era later, when the animator
		/// emits the Evolved trigger.
		/// </summary>
		public void PlayEvolveAnimation()
		{
			evolvingAnimator.Play();
		}

		protected override void Load()
		{
			allEraTitleLabels = eraTitleLabelsGroup.GetComponentsInChildren<UILabel>();
			allEraNumberLabels = eraNumberLabelsGroup.GetComponentsInChildren<UILabel>();
			allCultureTitleLabels = cultureTitleLabelsGroup.GetComponentsInChildren<UILabel>();
			// The animator is loaded before base.Load, and the handler is hooked after it, so the
			// event is wired only once loading has finished.
			evolvingAnimator.LoadIfNecessary();
			base.Load();
			evolvingAnimator.EventTrigger += EvolvingAnimator_EventTrigger;
		}

		protected override void Unload()
		{
			evolvingAnimator.EventTrigger -= EvolvingAnimator_EventTrigger;
			base.Unload();
			allEraTitleLabels = null;
			allEraNumberLabels = null;
			allCultureTitleLabels = null;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Rewinds the animation so each showing starts from its first frame, even if an
			// earlier sequence played to the end.
			evolvingAnimator.ResetToBeginning(true);
			visibleGroup.Height = WindowsUtils.GetWindow<BlackBarsWindow>().VisibleHeight;
			// Starts from the era before the current one, so that the Evolved trigger can reveal
			// the current one. For example, CurrentEraIndex 3 shows era 2 here and era 3 after the
			// trigger.
			int eraIndex = Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex - 1;
			UpdateEra(eraIndex, instant: true);
		}

		private void UpdateEra(int eraIndex, bool instant)
		{
			// The summary is taken by reference from EraSummariesByEraIndex, so eraIndex must be a
			// valid index into that array.
			ref EraSummaryInfo eraSummary = ref Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[eraIndex];
			StaticString dataElementName = Utils.GameUtils.Eras.GetEraDefinition(eraIndex).Name;
			StaticString factionDefinitionName = eraSummary.FactionDefinitionName;
			SetEraTitle(Utils.DataUtils.GetLocalizedTitle(dataElementName));
			SetEraNumber(Utils.FormatUtils.ToRoman(eraIndex));
			SetCultureTitle(Utils.DataUtils.GetLocalizedTitle(factionDefinitionName));
			// The pastille shows only from the second era on (eraIndex > 0). It is applied
			// instantly when the window opens and animated after Evolved.
			pastilleShowable.UpdateVisibility(eraIndex > 0, instant);
		}

		private void SetEraTitle(string value)
		{
			for (int count = allEraTitleLabels?.Length ?? 0, i = 0; i < count; i++)
			{
				allEraTitleLabels[i].Text = value;
			}
		}

		private void SetEraNumber(string value)
		{
			for (int count = allEraNumberLabels?.Length ?? 0, i = 0; i < count; i++)
			{
				allEraNumberLabels[i].Text = value;
			}
		}

		private void SetCultureTitle(string value)
		{
			for (int count = allCultureTitleLabels?.Length ?? 0, i = 0; i < count; i++)
			{
				allCultureTitleLabels[i].Text = value;
			}
		}

		private void EvolvingAnimator_EventTrigger(UIAnimatorComponent source, StaticString trigger)
		{
			if (trigger == EvolvedTrigger)
			{
				// Passes instant false so the pastille change can animate as part of the sequence.
				UpdateEra(Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex, instant: false);
			}
		}
	}
}
