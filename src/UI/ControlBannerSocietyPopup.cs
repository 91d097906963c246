/*
 * Popup of the control banner that shows the local empire's influence stock, the number of
 * territories it influences, one ruler per ideological axis, a stability and civics group, and
 * buttons to open the civics screen or close. PostLoad creates and binds the rulers from the axis
 * database. PreUnload unbinds them and drops the arrays. Showing starts the civics screen snapshot
 * and waits until it has refreshed. While visible, changes in the game or civics snapshots mark
 * the popup dirty, which leads to Refresh. Hiding unsubscribes and stops that snapshot. A
 * revolution-gauge blink requested while the popup is not visible is kept pending and played at
 * the end of the next show.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ControlBannerSocietyPopup : GameWindow
	{
		[SerializeField]
		private UILabel territoriesCountLabel;

		[SerializeField]
		private UILabel influenceStockLabel;

		[SerializeField]
		private UITooltip influenceStockTooltip;

		[SerializeField]
		private ControlBannerSocietyPopup_StabilityAndCivicsGroup stabilityAndCivicsGroup;

		[SerializeField]
		private UIAnimatorComponent incomingRevolutionBlink;

		/// <summary>
		/// Set when a blink is requested while the blink is not globally visible; OnEndShow
		/// consumes it.
		/// </summary>
		[NonSerialized]
		private bool isIncomingRevolutionBlinkPending;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UIButton civicsScreenButton;

		[Header("Ideologies")]
		[SerializeField]
		private UITransform ideologyGroup;

		[SerializeField]
		private UITransform ideologyAxisRulersTable;

		[SerializeField]
		private Transform ideologyAxisRulerPrefab;

		/// <summary>
		/// Null outside the PostLoad–PreUnload span; SpecificUpdate and RefreshIdeologies treat
		/// null as zero rulers.
		/// </summary>
		private IdeologicalAxisRuler[] allIdeologyAxisRulers;

		private IdeologicalAxisDefinition[] ideologicalAxisDefinitions;

		[NonSerialized]
		private CultureTooltipTarget influenceStockTooltipTarget = new CultureTooltipTarget();

		private TitleAndDescription tooltipTarget = new TitleAndDescription();

		private int axisInfosLastFrame = -1;

		public Vector2 CursorSnapPosition
		{
			get
			{
				return this.civicsScreenButton.UITransform.GlobalPosition;
			}
		}

		/// <summary>
		/// An exit event not handled by the base window makes the current presentation cursor go
		/// back, and the event is reported as consumed.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (base.CatchInputEvent(ref inputEvent))
			{
				return true;
			}
			if (inputEvent.IsExitEvent())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Points the influence tooltip at the newly current empire's entity and index, then tells
		/// it to rebuild its content.
		/// </summary>
		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			this.influenceStockTooltipTarget.EmpireGUID = currentEmpireInfo.SimulationEntityGuid;
			this.influenceStockTooltipTarget.CultureIndex = currentEmpireInfo.EmpireIndex;
			this.influenceStockTooltip.OnContentChanged();
		}

		/// <summary>
		/// An animation already in progress is played on without being rewound; otherwise it
		/// restarts from the beginning.
		/// </summary>
		public void AnimateNextRevolutionGaugeBlink()
		{
			if (!this.incomingRevolutionBlink.UITransform.VisibleGlobally)
			{
				this.isIncomingRevolutionBlinkPending = true;
				return;
			}
			if (!this.incomingRevolutionBlink.InProgress)
			{
				this.incomingRevolutionBlink.ResetToBeginning(true);
			}
			this.incomingRevolutionBlink.Play();
			this.isIncomingRevolutionBlinkPending = false;
		}

		/// <summary>
		/// Returns true only when no failure flag is raised. LocalEmpireInCrisis is added when bit
		/// 16 of the empire's MiscFlags is clear.
		/// </summary>
		internal static bool CanGoToCivicsScreen(out FailureFlags civicsScreenFailureFlags)
		{
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			civicsScreenFailureFlags = (FailureFlags)0L;
			if (((int)currentEmpireInfo.MiscFlags & 16) != 16)
			{
				civicsScreenFailureFlags |= FailureFlags.LocalEmpireInCrisis;
			}
			return civicsScreenFailureFlags == (FailureFlags)0L;
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// The civics button stays hidden until OnBeginShow sets it from
			// ScenarioUtils.AreCivicsEnabled.
			this.civicsScreenButton.UITransform.VisibleSelf = false;
			IDatabase<IdeologicalAxisDefinition> ideologicalAxisDefinitionDatabase = Databases.GetDatabase<IdeologicalAxisDefinition>(true);
			this.ideologicalAxisDefinitions = ideologicalAxisDefinitionDatabase.GetValues();
			// Reserves exactly one ruler child per axis definition, then collects them and binds
			// each ruler to the definition at its position.
			yield return this.ideologyAxisRulersTable.DoReserveChildren(this.ideologicalAxisDefinitions.Length, this.ideologyAxisRulerPrefab, "IdeologicalAxisRuler");
			this.allIdeologyAxisRulers = this.ideologyAxisRulersTable.GetComponentsInChildren<IdeologicalAxisRuler>();
			this.ideologyAxisRulersTable.RefreshChildren<IdeologicalAxisRuler, IdeologicalAxisDefinition>(this.ideologicalAxisDefinitions, new UITransform.RefreshChildDelegate<IdeologicalAxisRuler, IdeologicalAxisDefinition>(this.BindIdeologicalAxisRuler), null);
			UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(UIResourceType.Influence);
			// Without a UIMapper for influence, the tooltip shows error text instead of a title
			// and description.
			if (enumUIMapper != null)
			{
				this.influenceStockTooltipTarget.Title = enumUIMapper.Title;
				this.influenceStockTooltipTarget.Description = enumUIMapper.Description;
			}
			else
			{
				this.influenceStockTooltipTarget.Title = TextUtils.ErrorText("Influence");
				this.influenceStockTooltipTarget.Description = TextUtils.ErrorText("Missing UIMapper");
			}
			if (this.ideologyGroup.Stamp.IsLoaded)
			{
				this.ideologyGroup.Stamp.AddTag(HelpLayerTags.SocietyPopupControlBannerTag);
			}
			yield break;
		}

		protected override void PreUnload()
		{
			if (this.ideologyGroup.Stamp.IsLoaded)
			{
				this.ideologyGroup.Stamp.ClearTags();
			}
			this.influenceStockTooltipTarget.Clear();
			// Every ruler is unbound as it is hidden, before the arrays that SpecificUpdate and
			// RefreshIdeologies read are cleared.
			this.ideologyAxisRulersTable.HideChildren<IdeologicalAxisRuler>(delegate(IdeologicalAxisRuler ideologicalAxisRuler)
			{
				ideologicalAxisRuler.Unbind();
			});
			this.allIdeologyAxisRulers = null;
			this.ideologicalAxisDefinitions = null;
			base.PreUnload();
		}

		protected override void Load()
		{
			// Child components are loaded before the base window; click handlers are attached
			// after it and detached in Unload. Removing a newly built delegate works because
			// delegates compare by target and method.
			this.civicsScreenButton.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();
			this.influenceStockTooltip.LoadIfNecessary();
			this.ideologyGroup.LoadIfNecessary();
			base.Load();
			this.influenceStockTooltip.Bind(TooltipUtils.CultureEmpire, this.influenceStockTooltipTarget, null);
			this.civicsScreenButton.LeftClick += new Action<IUIButton>(this.CivicsScreenButton_LeftClick);
			this.closeButton.LeftClick += new Action<IUIButton>(this.CloseButton_LeftClick);
		}

		protected override void Unload()
		{
			this.civicsScreenButton.LeftClick -= new Action<IUIButton>(this.CivicsScreenButton_LeftClick);
			this.closeButton.LeftClick -= new Action<IUIButton>(this.CloseButton_LeftClick);
			this.influenceStockTooltip.Unbind(true);
			base.Unload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();
			// Starts the civics snapshot for values; IsReadyForShowing holds the show until that
			// snapshot has refreshed since this start.
			Snapshots.CivicsScreenSnapshot.Start(CivicsScreenSnapshot.ActivationFlags.Values);
		}

		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && Snapshots.CivicsScreenSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			Snapshots.GameSnapshot.PresentationDataChanged += this.Dirtyfy;
			Snapshots.CivicsScreenSnapshot.PresentationDataChanged += this.Dirtyfy;
			var currentCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor;
			// The stability and civics group and the civics button are shown only when the
			// scenario enables civics.
			this.stabilityAndCivicsGroup.UITransform.VisibleSelf = ScenarioUtils.AreCivicsEnabled;
			this.civicsScreenButton.UITransform.VisibleSelf = ScenarioUtils.AreCivicsEnabled;
			UIMapper controlBannerCivicsScreenButton = Utils.DataUtils.UIMappers.ControlBannerCivicsScreenButton;
			this.tooltipTarget.Title = ((controlBannerCivicsScreenButton != null) ? controlBannerCivicsScreenButton.Title : null);
			this.tooltipTarget.Description = ((controlBannerCivicsScreenButton != null) ? controlBannerCivicsScreenButton.Description : null);
			this.civicsScreenButton.GetTooltip().Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			if (this.isIncomingRevolutionBlinkPending)
			{
				this.AnimateNextRevolutionGaugeBlink();
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Rewinds the blink without playing and ends the snapshot subscriptions and activation
			// made in OnBeginShow and OnPreShow.
			this.incomingRevolutionBlink.ResetToBeginning(false);
			Snapshots.GameSnapshot.PresentationDataChanged -= this.Dirtyfy;
			Snapshots.CivicsScreenSnapshot.PresentationDataChanged -= this.Dirtyfy;
			Snapshots.CivicsScreenSnapshot.Stop(CivicsScreenSnapshot.ActivationFlags.Values);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// Forwards the per-frame update to each ruler, which is the only caller of a ruler's
			// SpecificUpdate here.
			int rulerCount = (this.allIdeologyAxisRulers != null) ? this.allIdeologyAxisRulers.Length : 0;
			for (int i = 0; i < rulerCount; i++)
			{
				this.allIdeologyAxisRulers[i].SpecificUpdate();
			}
		}

		protected override void Refresh()
		{
			base.Refresh();
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			int territoryCount = (int)Snapshots.SocietyCursorSnapshot.PresentationData.ComputeTerritoriesCountUnderInfluence(currentEmpireInfo.EmpireIndex);
			this.influenceStockLabel.Text = FormatUtils.FormatAmount(currentEmpireInfo.InfluenceStock, true, Rounding.Integer, false, 0, false);
			// The localized string gets the formatted count as a parameter. A plain English
			// sentence is passed to Translate.
			this.territoriesCountLabel.Text = TextUtils.StartLocalize("%SocietyPopupInfluencedTerritoriesCountTitle").AddParam(FormatUtils.FormatAmount(territoryCount, false), (float)territoryCount, true).Translate(string.Format("Your Empire influences <b>{0}</b> [Territory] Territories.", territoryCount));
			this.RefreshIdeologies(ref currentEmpireInfo);
			this.RefreshStabilityAndCivics();
			this.influenceStockTooltipTarget.CultureStock = currentEmpireInfo.InfluenceStock;
			this.influenceStockTooltipTarget.CultureNet = currentEmpireInfo.InfluenceNet;
			// Stock and net influence are copied into the tooltip target each refresh so the
			// tooltip shows current values.
			this.influenceStockTooltip.OnContentChanged();
		}

		private void RefreshIdeologies(ref EmpireInfo currentEmpireInfo)
		{
			// Skips the update when the axis info's Frame equals axisInfosLastFrame.
			if (currentEmpireInfo.IdeologyInfo.AxisInfo.Frame == this.axisInfosLastFrame)
			{
				return;
			}
			int length = currentEmpireInfo.IdeologyInfo.AxisInfo.Length;
			int rulerCount = (this.allIdeologyAxisRulers != null) ? this.allIdeologyAxisRulers.Length : 0;
			// Matches each ruler to the axis info with the same AxisName and refreshes it by
			// reference; a ruler with no match keeps its previous state.
			for (int i = 0; i < rulerCount; i++)
			{
				for (int j = 0; j < length; j++)
				{
					IdeologicalAxisRuler ideologicalAxisRuler = this.allIdeologyAxisRulers[i];
					if (ideologicalAxisRuler.AxisName == currentEmpireInfo.IdeologyInfo.AxisInfo[j].AxisName)
					{
						ideologicalAxisRuler.Refresh(ref currentEmpireInfo.IdeologyInfo.AxisInfo.Data[j]);
						break;
					}
				}
			}
		}

		private void BindIdeologicalAxisRuler(IdeologicalAxisRuler ideologicalAxisRuler, IdeologicalAxisDefinition ideologicalAxisDefinition, int index)
		{
			ideologicalAxisRuler.Bind(ideologicalAxisDefinition);
		}

		private void RefreshStabilityAndCivics()
		{
			this.stabilityAndCivicsGroup.Refresh();
			FailureFlags failureFlags = 0L;
			ControlBannerSocietyPopup.CanGoToCivicsScreen(out failureFlags);
			// The button becomes interactive only when no failure flag is set, and the translated
			// failures go into its tooltip.
			this.civicsScreenButton.UITransform.InteractiveSelf = (failureFlags == 0L);
			this.tooltipTarget.Failures = ((IFailureWorker)FailureUtils.GenerateFailures<FailureFlags>(failureFlags)).Translate(false);
		}

		private void CivicsScreenButton_LeftClick(IUIButton button)
		{
			// An active cultural-affinity society cursor is backed out first, before the tutorial
			// is notified and the civics screen opens.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is CulturalAffinityAbilitySocietyCursor)
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref button.GetUITransform().Stamp);
			WindowsUtils.ShowWindow<CivicsScreen>(false);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			// Closing is delegated to the ControlBanner window, if it exists, by asking it for its
			// none state.
			ControlBanner window = WindowsUtils.GetWindow<ControlBanner>();
			if (window != null)
			{
				window.RequestNoneState();
			}
		}
	}
}
