/*
 * One side of a two-choice civics panel. PostLoad fixes which choice this instance shows: index 0
 * is anchored left, any other index is anchored right and has its ornament mirrored. PostLoad also
 * builds one ideological axis ruler per axis definition. Bind then fills the title and
 * description, the effect capsules, the constructible portraits, the ruler previews, the enact or
 * cancel button and, for international civics, the pastilles of other empires on this side.
 * Enact-button clicks and hovers, and hovers on this choice's modified-axis ruler, are raised as
 * Click and MouseHover with choiceIndex; RefreshHoverState feeds hover back in.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Collections.Generic;
using UnityEngine;
using CivicInfo = Cyrotor.Mercury.Interop.CivicInfo;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using EmpireInfo = Cyrotor.Mercury.Interop.EmpireInfo;
using FormatUtils = Cyrotor.Mercury.UI.Helpers.FormatUtils;
using GameUtils = Cyrotor.Mercury.UI.Helpers.GameUtils;
using IdeologicalAxisDefinition = Cyrotor.Mercury.Data.Simulation.IdeologicalAxisDefinition;
using IdeologicalAxisInfo = Cyrotor.Mercury.Interop.IdeologicalAxisInfo;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class CivicsChoicePanel_Choice : UIComponent
	{
		/// <summary>
		/// Pairs a pooled portrait with its own tooltip target, which is created new each time the
		/// pair is built. Items live in a ListOfStruct and are refreshed through refs into its Data
		/// array.
		/// </summary>
		private struct ConstructibleItem
		{
			public readonly ConstructibleItemPortrait Portrait;

			public readonly ConstructibleItemTooltipTarget TooltipTarget;

			public ConstructibleItem(ConstructibleItemPortrait portrait)
			{
				this.Portrait = portrait;
				this.TooltipTarget = new ConstructibleItemTooltipTarget();
			}
		}

		[SerializeField]
		private UITransform ornament;

		[SerializeField]
		private UILabel civicsChoiceTitle;

		[SerializeField]
		private UILabel civicsChoiceDescription;

		[SerializeField]
		private UITransform ideologyAxisRulersTable;

		[SerializeField]
		private Transform ideologyAxisRulerPrefab;

		/// <summary>
		/// Alpha given to rulers whose axis this choice does not modify; the modified axis is drawn
		/// at 1.
		/// </summary>
		[SerializeField]
		private float fadeAlpha = 0.3f;

		[Header("Constructible")]
		[SerializeField]
		private UIScrollView constructiblePortraitScrollview;

		[SerializeField]
		private UITransform constructiblePortraitsGroup;

		[SerializeField]
		private ConstructibleItemPortrait constructiblePortraitSample;

		/// <summary>
		/// Pool of portrait items; only ReserveConstructibleItems grows it, and entries past the
		/// shown count are hidden by ClearConstructibles.
		/// </summary>
		private ListOfStruct<ConstructibleItem> allConstructibleItems = new ListOfStruct<ConstructibleItem>();

		/// <summary>
		/// Scratch list filled by GetComponentsInChildren during a pool rebuild and emptied right
		/// after.
		/// </summary>
		private List<ConstructibleItemPortrait> workingConstructibleItemPortraits = new List<ConstructibleItemPortrait>();

		[Header("Effects")]
		[SerializeField]
		private UITransform effectItemsGroup;

		[SerializeField]
		private SimulationEventEffectCapsule effectItemSample;

		/// <summary>
		/// Pool of effect capsules collected from effectItemsGroup's children; it never shrinks,
		/// and unused entries are hidden rather than removed.
		/// </summary>
		private List<SimulationEventEffectCapsule> allEffectItems = new List<SimulationEventEffectCapsule>();

		[Header("Empire pastilles")]
		[SerializeField]
		private global::Cyrotor.UI.Layouts.UITable1D choosingEmpirePastillesTable1D;

		[SerializeField]
		private Transform choosingEmpirePastillePrefab;

		/// <summary>
		/// Used as the pastille table spacing only when more than 6 empires are listed; otherwise
		/// the spacing is 0.
		/// </summary>
		[SerializeField]
		private float crowdedChoosingEmpireSpacing = 0.3f;

		[SerializeField]
		private global::Cyrotor.UI.Interactables.UIButton enactButton;

		[SerializeField]
		private UILabel enactButtonLabel;

		[SerializeField]
		private UILabel enactPriceLabel;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;

		/// <summary>
		/// Rulers in table child order, filled in PostLoad and cleared in PreUnload; looked up by
		/// AxisName.
		/// </summary>
		private List<IdeologicalAxisRuler> ideologicalAxisRulers = new List<IdeologicalAxisRuler>();

		private global::Cyrotor.StaticString civicsDefinitionName = global::Cyrotor.StaticString.Empty;

		/// <summary>
		/// -1 until PostLoad and again after PreUnload; Bind indexes civic choices with it, so
		/// PostLoad must come first.
		/// </summary>
		private int choiceIndex = -1;

		private bool isLeftChoice;

		private CivicStatuses civicsStatus;

		private CivicChoice civicsChoice;

		private string localizedTitle;

		private List<int> choosingEmpiresIndexes = new List<int>();

		/// <summary>
		/// Last value passed to RefreshHoverState, where -1 means no choice is hovered;
		/// RefreshStatus reads it to add the Refused tag.
		/// </summary>
		private int hoveredChoiceIndex = -1;

		/// <summary>
		/// Raised with choiceIndex when the enact or cancel button is left-clicked.
		/// </summary>
		public event Action<int> Click;

		/// <summary>
		/// Arguments are (entering, choiceIndex), raised from the enact button's enter and leave
		/// events and from IdeologicalAxisRuler_MouseHover.
		/// </summary>
		public event Action<bool, int> MouseHover;

		/// <summary>
		/// The tooltip priority side matches the side the panel is anchored on: left for choice 0,
		/// right for the other choice.
		/// </summary>
		private global::Cyrotor.UI.Interactables.UITooltipAnchorMode EffectsTooltipAnchorMode
		{
			get
			{
				if (!this.isLeftChoice)
				{
					return global::Cyrotor.UI.Interactables.UITooltipAnchorMode.AutoHorizontalPriorityRight;
				}
				return global::Cyrotor.UI.Interactables.UITooltipAnchorMode.AutoHorizontalPriorityLeft;
			}
		}

		/// <summary>
		/// Any choiceIndex other than 0 takes the right-side branch. The X scale of -1 mirrors the
		/// ornament for the right panel.
		/// </summary>
		public void PostLoad(int choiceIndex)
		{
			this.choiceIndex = choiceIndex;
			this.isLeftChoice = (this.choiceIndex == 0);
			if (this.isLeftChoice)
			{
				base.UITransform.RightAnchor = base.UITransform.RightAnchor.SetAttach(false);
				base.UITransform.LeftAnchor = base.UITransform.LeftAnchor.SetAttach(true);
				this.ornament.RightAnchor = this.ornament.RightAnchor.SetAttach(false);
				this.ornament.LeftAnchor = this.ornament.LeftAnchor.SetAttach(true);
				this.ornament.Scale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				base.UITransform.LeftAnchor = base.UITransform.LeftAnchor.SetAttach(false);
				base.UITransform.RightAnchor = base.UITransform.RightAnchor.SetAttach(true);
				this.ornament.LeftAnchor = this.ornament.LeftAnchor.SetAttach(false);
				this.ornament.RightAnchor = this.ornament.RightAnchor.SetAttach(true);
				this.ornament.Scale = new Vector3(-1f, 1f, 1f);
			}
			// ReserveChildren ensures one ruler child per axis definition, and RefreshChildren
			// binds each ruler, subscribing its hover event.
			IdeologicalAxisDefinition[] values = Cyrotor.Framework.Databases.GetDatabase<IdeologicalAxisDefinition>(true).GetValues();
			this.ideologyAxisRulersTable.ReserveChildren(values.Length, this.ideologyAxisRulerPrefab, "IdeologicalAxisRuler");
			this.ideologyAxisRulersTable.RefreshChildren<IdeologicalAxisRuler, IdeologicalAxisDefinition>(values, this.BindIdeologicalAxisRuler, null);
			// Ruler components are cached in child order. This list is appended without clearing,
			// so PreUnload must run before PostLoad is called again, or duplicates pile up.
			for (int i = 0; i < this.ideologyAxisRulersTable.Children.Count; i++)
			{
				this.ideologicalAxisRulers.Add(this.ideologyAxisRulersTable.Children.Data[i].GetComponent<IdeologicalAxisRuler>());
			}
		}

		public void PreUnload()
		{
			// HideChildren calls UnbindIdeologicalAxisRuler on each ruler, removing the hover
			// subscription made in PostLoad.
			this.ideologyAxisRulersTable.HideChildren<IdeologicalAxisRuler>(new UITransform.UpdateChildDelegate<IdeologicalAxisRuler>(this.UnbindIdeologicalAxisRuler));
			this.ideologicalAxisRulers.Clear();
			this.choiceIndex = -1;
			this.hoveredChoiceIndex = -1;
		}

		public void Bind(ref CivicInfo civicsInfo, CivicStatuses civicsStatus)
		{
			// Name and status are cached because RefreshHoverState and
			// IdeologicalAxisRuler_MouseHover later look up fresh CivicInfo in the snapshot by
			// this name.
			this.civicsDefinitionName = civicsInfo.CivicDefinitionName;
			this.civicsStatus = civicsStatus;
			CivicDefinition civicsDefinition = Utils.GameUtils.Society.GetCivicsDefinition(civicsInfo.CivicDefinitionName);
			this.civicsChoice = civicsDefinition.Choices[this.choiceIndex];
			UIMapper uIMapper = DataUtils.GetUIMapper(this.civicsChoice.Name);
			this.localizedTitle = null;
			string text = null;
			// Without a UIMapper, the title becomes the choice name in error formatting and the
			// description becomes an error text, so the panel still shows something.
			if (uIMapper != null)
			{
				this.localizedTitle = uIMapper.Title.Localize(false);
				text = uIMapper.Description.Localize(false);
			}
			else
			{
				this.localizedTitle = TextUtils.ErrorText(this.civicsChoice.Name.ToString());
				text = TextUtils.ErrorText("Missing UIMapper");
			}
			this.civicsChoiceTitle.Text = this.localizedTitle;
			this.civicsChoiceDescription.Text = text;
			// The other side is found by flipping the index: 0 gives 1, and 1 gives 0. Any other
			// index would also give 0.
			int otherChoiceIndex = (this.choiceIndex != 0) ? 0 : 1;
			ref CivicChoiceInfo civicInfoChoice = ref civicsInfo.Choices[this.choiceIndex];
			ref CivicChoiceInfo otherCivicsInfoChoice = ref civicsInfo.Choices[otherChoiceIndex];
			// RefreshStatus uses localizedTitle in the button labels, so the title must be
			// resolved above before this point.
			this.RefreshEffects(ref civicInfoChoice);
			this.RefreshIdeologicalAxisRulers(ref civicsInfo, ref civicInfoChoice, ref otherCivicsInfoChoice);
			this.RefreshStatus(ref civicsInfo);
			// The pastille table is only shown and filled for international civics; otherwise it
			// is just hidden.
			if (civicsDefinition.IsInternational)
			{
				this.choosingEmpirePastillesTable1D.UITransform.VisibleSelf = true;
				this.RefreshChoosingEmpirePastilles(ref civicsInfo);
			}
			else
			{
				this.choosingEmpirePastillesTable1D.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Hides and clears every pooled capsule and portrait from index 0 and resets status to
		/// Unavailable. Rulers stay bound until PreUnload.
		/// </summary>
		public void Unbind()
		{
			this.ClearConstructibles(0);
			this.ClearEffects(0);
			this.civicsDefinitionName = global::Cyrotor.StaticString.Empty;
			this.civicsStatus = CivicStatuses.Unavailable;
			this.civicsChoice = null;
			this.localizedTitle = null;
		}

		/// <summary>
		/// hoveredChoice -1 means nothing is hovered. A value equal to choiceIndex marks this
		/// choice as hovered, and any other non-negative value marks it as dehovered. For example,
		/// on choice 0 with hoveredChoice 1, isHoveredChoice is false and isDehoveredChoice is
		/// true.
		/// </summary>
		public void RefreshHoverState(int hoveredChoice)
		{
			this.hoveredChoiceIndex = hoveredChoice;
			bool isHoveredChoice = hoveredChoice == this.choiceIndex;
			bool isDehoveredChoice = !isHoveredChoice && hoveredChoice >= 0;
			int indexOfCivicInfo = Cyrotor.Mercury.Interop.Snapshots.CivicsScreenSnapshot.PresentationData.IndexOfCivicInfo(this.civicsDefinitionName);
			ref CivicInfo civicInfo = ref Cyrotor.Mercury.Interop.Snapshots.CivicsScreenSnapshot.PresentationData.CivicInfo[indexOfCivicInfo];
			// Status is refreshed again because the Refused tag depends on the hoveredChoiceIndex
			// just stored.
			this.RefreshStatus(ref civicInfo);
			ref CivicChoiceInfo choiceInfo = ref civicInfo.Choices[this.choiceIndex];
			StaticString modifiedIdeologicalAxis = choiceInfo.ModifiedIdeologicalAxis;
			int rulerCount = this.ideologicalAxisRulers?.Count ?? 0;
			int i = 0;
			// Only the ruler of this choice's modified axis gets hover flags. Every other ruler is
			// reset to false so a stale highlight does not remain.
			while (i < rulerCount)
			{
				IdeologicalAxisRuler ideologicalAxisRuler = this.ideologicalAxisRulers[i];
				if (ideologicalAxisRuler.AxisName == modifiedIdeologicalAxis)
				{
					ideologicalAxisRuler.RefreshHoverState(isHoveredChoice, isDehoveredChoice, false);
				}
				else
				{
					ideologicalAxisRuler.RefreshHoverState(false, false, false);
				}
				i++;
			}
		}

		/// <summary>
		/// Forwards the per-frame update to each cached ruler; rulers get no update unless the
		/// owner calls this.
		/// </summary>
		public void SpecificUpdate()
		{
			int rulerCount = this.ideologicalAxisRulers?.Count ?? 0;
			for (int i = 0; i < rulerCount; i++)
			{
				this.ideologicalAxisRulers[i].SpecificUpdate();
			}
		}

		protected override void Load()
		{
			// The button is loaded before base.Load. Its three handlers are subscribed here and
			// removed symmetrically in Unload.
			this.enactButton.LoadIfNecessary();
			base.Load();
			this.styleTagListeners.Reload();
			this.enactButton.LeftClick += this.EnactButton_LeftClick;
			this.enactButton.MouseEnter += this.EnactButton_MouseEnter;
			this.enactButton.MouseLeave += this.EnactButton_MouseLeave;
		}

		protected override void Unload()
		{
			this.enactButton.LeftClick -= this.EnactButton_LeftClick;
			this.enactButton.MouseEnter -= this.EnactButton_MouseEnter;
			this.enactButton.MouseLeave -= this.EnactButton_MouseLeave;
			base.Unload();
			this.styleTagListeners.Unload();
		}

		private void BindIdeologicalAxisRuler(IdeologicalAxisRuler ideologicalAxisRuler, IdeologicalAxisDefinition ideologicalAxisDefinition, int index)
		{
			ideologicalAxisRuler.Bind(ideologicalAxisDefinition);
			ideologicalAxisRuler.MouseHover += this.IdeologicalAxisRuler_MouseHover;
		}

		private void UnbindIdeologicalAxisRuler(IdeologicalAxisRuler ideologicalAxisRuler)
		{
			ideologicalAxisRuler.MouseHover -= this.IdeologicalAxisRuler_MouseHover;
			ideologicalAxisRuler.Unbind();
		}

		/// <summary>
		/// Capsule count is the event effects plus one each for non-empty effect text and
		/// cost-modifier text. For example, 3 event effects (one a named Improvement) plus effect
		/// text and no cost modifier reserves 4 capsules. It fills 3 of them, 1 text and 2
		/// non-improvement effects, and counts 1 constructible. The reserve can overshoot, since
		/// named improvements become portraits instead of capsules, so ClearEffects hides the spare
		/// capsules.
		/// </summary>
		private void RefreshEffects(ref CivicChoiceInfo civicChoiceInfo)
		{
			int eventEffectCount = civicChoiceInfo.SimulationEventEffectInfo?.Length ?? 0;
			bool hasEffectText = !civicChoiceInfo.EffectOutput.IsEmpty;
			bool hasCostModifierText = !civicChoiceInfo.CostModifierOutput.IsEmpty;
			int capsuleCount = eventEffectCount + (hasEffectText ? 1 : 0) + (hasCostModifierText ? 1 : 0);
			this.ReserveEffectItems(capsuleCount);
			int usedCapsuleCount = 0;
			if (hasEffectText)
			{
				// GameUtils.StringBuilder is shared, so it is cleared before each string is built.
				GameUtils.StringBuilder.Clear();
				civicChoiceInfo.EffectOutput.BuildEffectsString(GameUtils.StringBuilder);
				SimulationEventEffectCapsule simulationEventEffectCapsule = this.allEffectItems[usedCapsuleCount++];
				simulationEventEffectCapsule.Refresh(GameUtils.StringBuilder.ToString());
				this.SetupItem(simulationEventEffectCapsule);
			}
			if (hasCostModifierText)
			{
				GameUtils.StringBuilder.Clear();
				civicChoiceInfo.CostModifierOutput.BuildCostModifiersString(GameUtils.StringBuilder);
				SimulationEventEffectCapsule costModifierCapsule = this.allEffectItems[usedCapsuleCount++];
				costModifierCapsule.Refresh(GameUtils.StringBuilder.ToString());
				this.SetupItem(costModifierCapsule);
			}
			// Constructibles are only counted here for reservation. RefreshConstructible repeats
			// the same Improvement-and-name test while filling the pool, so the two tests must
			// match or the pool index runs past the reserved items.
			int constructibleCount = 0;
			for (int i = 0; i < eventEffectCount; i++)
			{
				ref SimulationEventEffectInfo effectInfo = ref civicChoiceInfo.SimulationEventEffectInfo[i];
				if (effectInfo.EntityType == SimulationEventEffectInfo.EntityTypes.Improvement && !StaticString.IsNullOrEmpty(effectInfo.EntityName))
				{
					constructibleCount++;
				}
				else
				{
					SimulationEventEffectCapsule eventEffectCapsule = this.allEffectItems[usedCapsuleCount++];
					eventEffectCapsule.Refresh(ref effectInfo);
					this.SetupItem(eventEffectCapsule);
				}
			}
			this.ClearEffects(usedCapsuleCount);
			this.ReserveConstructibleItems(constructibleCount);
			this.RefreshConstructible(civicChoiceInfo.SimulationEventEffectInfo);
		}

		private void SetupItem(SimulationEventEffectCapsule item)
		{
			item.UITransform.VisibleSelf = true;
			item.SetAnchorMode(this.EffectsTooltipAnchorMode);
		}

		/// <summary>
		/// Hides and clears capsules from startingIndex to the end of the pool; the capsules stay
		/// pooled for reuse.
		/// </summary>
		private void ClearEffects(int startingIndex = 0)
		{
			int count = this.allEffectItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				SimulationEventEffectCapsule simulationEventEffectCapsule = this.allEffectItems[i];
				simulationEventEffectCapsule.UITransform.VisibleSelf = false;
				simulationEventEffectCapsule.Clear();
			}
		}

		/// <summary>
		/// Grows only. When too few capsules exist, it reserves children up to the requested count
		/// and refills allEffectItems from all capsule components under the group. Otherwise the
		/// pool is left as is.
		/// </summary>
		private int ReserveEffectItems(int numberOfEffects)
		{
			int effectItemCount = this.allEffectItems.Count;
			if (effectItemCount < numberOfEffects)
			{
				this.effectItemsGroup.ReserveChildren(numberOfEffects, this.effectItemSample.transform, "Item");
				this.effectItemsGroup.GetComponentsInChildren<SimulationEventEffectCapsule>(this.allEffectItems);
				effectItemCount = this.allEffectItems.Count;
			}
			return effectItemCount;
		}

		/// <summary>
		/// When the pool must grow, it is rebuilt from the current portrait children. Only the
		/// first numberOfConstructibles are wrapped, each with a new tooltip target, replacing the
		/// targets of items that already existed.
		/// </summary>
		private int ReserveConstructibleItems(int numberOfConstructibles)
		{
			int constructibleItemCount = this.allConstructibleItems.Length;
			if (constructibleItemCount < numberOfConstructibles)
			{
				this.constructiblePortraitsGroup.ReserveChildren(numberOfConstructibles, this.constructiblePortraitSample.transform, "Item");
				this.constructiblePortraitsGroup.GetComponentsInChildren<ConstructibleItemPortrait>(this.workingConstructibleItemPortraits);
				this.allConstructibleItems.Clear();
				for (int i = 0; i < numberOfConstructibles; i++)
				{
					CivicsChoicePanel_Choice.ConstructibleItem item = new CivicsChoicePanel_Choice.ConstructibleItem(this.workingConstructibleItemPortraits[i]);
					this.allConstructibleItems.Add(ref item);
				}
				this.workingConstructibleItemPortraits.Clear();
			}
			return constructibleItemCount;
		}

		/// <summary>
		/// Walks the effects in order, giving the next pooled item to each named Improvement. The
		/// portrait, its image and its tooltip target are refreshed from the constructible
		/// definition, and the tooltip takes this side's anchor mode.
		/// </summary>
		private void RefreshConstructible(SimulationEventEffectInfo[] allInfo)
		{
			int shownConstructibleCount = 0;
			int effectInfoCount = (allInfo != null) ? allInfo.Length : 0;
			for (int i = 0; i < effectInfoCount; i++)
			{
				ref SimulationEventEffectInfo effectInfo = ref allInfo[i];
				if (effectInfo.EntityType == SimulationEventEffectInfo.EntityTypes.Improvement && !StaticString.IsNullOrEmpty(effectInfo.EntityName))
				{
					ConstructibleDefinition constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(effectInfo.EntityName);
					ref CivicsChoicePanel_Choice.ConstructibleItem constructibleItem = ref this.allConstructibleItems.Data[shownConstructibleCount++];
					constructibleItem.Portrait.Refresh(constructibleDefinition);
					constructibleItem.Portrait.ConstructibleTexture = DataUtils.GetImage(effectInfo.EntityName, Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small);
					constructibleItem.TooltipTarget.Refresh(constructibleDefinition);
					UITooltip tooltip = constructibleItem.Portrait.GetTooltip();
					if (tooltip != null)
					{
						tooltip.Bind(TooltipUtils.Constructible, constructibleItem.TooltipTarget, null);
						tooltip.AnchorMode = this.EffectsTooltipAnchorMode;
					}
					constructibleItem.Portrait.UITransform.VisibleSelf = true;
				}
			}
			// The scroll view is hidden when no constructible is shown. Items past the shown count
			// are hidden and unbound.
			this.constructiblePortraitScrollview.UITransform.VisibleSelf = (shownConstructibleCount > 0);
			this.ClearConstructibles(shownConstructibleCount);
		}

		/// <summary>
		/// From startingIndex on, each portrait is hidden, its tooltip unbound and its target
		/// cleared, so an unused item keeps no stale binding.
		/// </summary>
		private void ClearConstructibles(int startingIndex = 0)
		{
			int length = this.allConstructibleItems.Length;
			for (int i = startingIndex; i < length; i++)
			{
				ref CivicsChoicePanel_Choice.ConstructibleItem constructibleItem = ref this.allConstructibleItems.Data[i];
				constructibleItem.Portrait.UITransform.VisibleSelf = false;
				UITooltip tooltip = constructibleItem.Portrait.GetTooltip();
				if (tooltip != null)
				{
					tooltip.Unbind(true);
				}
				constructibleItem.TooltipTarget.Clear();
			}
		}

		/// <summary>
		/// Iterates the current empire's axes. An axis with no matching ruler is logged and
		/// skipped. An axis this choice does not modify is faded and shows only its current value.
		/// The modified axis also gets a previewed value.
		/// </summary>
		private void RefreshIdeologicalAxisRulers(ref global::Cyrotor.Mercury.Interop.CivicInfo civicInfo, ref CivicChoiceInfo civicsInfoChoice, ref CivicChoiceInfo otherCivicsInfoChoice)
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			int axisCount = empireInfo.IdeologyInfo.AxisInfo.Length;
			for (int i = 0; i < axisCount; i++)
			{
				ref IdeologicalAxisInfo currentAxisInfo = ref empireInfo.IdeologyInfo.AxisInfo.Data[i];
				int rulerIndex = this.IndexOfAxisRuler(currentAxisInfo.AxisName);
				if (rulerIndex < 0)
				{
					global::Cyrotor.Diagnostics.LogError(string.Format("No {0} for Axis '{1}'", "IdeologicalAxisRuler", currentAxisInfo.AxisName));
				}
				else
				{
					IdeologicalAxisRuler ideologicalAxisRuler = this.ideologicalAxisRulers[rulerIndex];
					bool isModifiedAxis = currentAxisInfo.AxisName == civicsInfoChoice.ModifiedIdeologicalAxis;
					ideologicalAxisRuler.MaterialModifier.SetAlpha(isModifiedAxis ? 1f : this.fadeAlpha);
					if (!isModifiedAxis)
					{
						ideologicalAxisRuler.Refresh(ref currentAxisInfo);
					}
					else
					{
						// The preview delta starts as this choice's delta. When the civic is
						// Current and this choice is active for the current empire, the delta is
						// negated to preview reverting it; for example, +2 becomes -2. When the
						// other choice is active, the other choice's delta is subtracted; for
						// example, this +2 and the other -3 gives 5.
						int previewDelta = civicsInfoChoice.ModifiedIdeologicalAxisDelta;
						if (this.civicsStatus == CivicStatuses.Current)
						{
							uint activeChoiceIndex = civicInfo.ActiveChoiceIndexPerMajorEmpire[(int)empireInfo.EmpireIndex];
							if (this.choiceIndex == (int)activeChoiceIndex)
							{
								previewDelta *= -1;
							}
							else
							{
								previewDelta -= otherCivicsInfoChoice.ModifiedIdeologicalAxisDelta;
							}
						}
						global::Cyrotor.Mercury.Interop.IdeologicalAxisInfo ideologicalAxisInfo = currentAxisInfo;
						// SimulateNewValue writes the previewed value, orientation and section
						// into ideologicalAxisInfo. The ruler then receives both the current info
						// and the previewed info.
						this.SimulateNewValue(ref ideologicalAxisInfo, previewDelta);
						ideologicalAxisRuler.Refresh(ref currentAxisInfo, ref ideologicalAxisInfo);
					}
				}
			}
		}

		/// <summary>
		/// Linear search by AxisName; returns -1 when no ruler matches or the list is null.
		/// </summary>
		private int IndexOfAxisRuler(global::Cyrotor.StaticString axisDefinitionName)
		{
			int rulerCount = this.ideologicalAxisRulers?.Count ?? 0;
			for (int i = 0; i < rulerCount; i++)
			{
				IdeologicalAxisRuler ideologicalAxisRuler = this.ideologicalAxisRulers[i];
				if (ideologicalAxisRuler.AxisName == axisDefinitionName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The new value is clamped to the axis range. For example, value 8, delta 5 and range
		/// -10..10 gives 10. The first orientation whose inclusive range contains the value sets
		/// OrientationName, and the first matching section inside it sets SectionIndex, which ends
		/// the search.
		/// </summary>
		private void SimulateNewValue(ref global::Cyrotor.Mercury.Interop.IdeologicalAxisInfo axisInfo, int delta)
		{
			IdeologicalAxisDefinition axisDefinition = Cyrotor.Framework.Databases.GetDatabase<IdeologicalAxisDefinition>(true).GetValue(axisInfo.AxisName);
			int simulatedValue = Mathf.Clamp(axisInfo.Value + delta, axisDefinition.MinValue, axisDefinition.MaxValue);
			axisInfo.Value = simulatedValue;
			for (int i = 0; i < axisDefinition.Orientations.Length; i++)
			{
				IdeologicalOrientationDefinition ideologicalOrientationDefinition = axisDefinition.Orientations[i];
				// If an orientation contains the value but none of its sections do, the loop
				// continues to later orientations, which may overwrite OrientationName. If nothing
				// matches, OrientationName and SectionIndex keep the values copied in.
				if (simulatedValue >= ideologicalOrientationDefinition.MinValue && simulatedValue <= ideologicalOrientationDefinition.MaxValue)
				{
					axisInfo.OrientationName = ideologicalOrientationDefinition.Name;
					int j = 0;
					int sectionCount = ideologicalOrientationDefinition.Sections.Length;
					while (j < sectionCount)
					{
						IdeologicalSectionDefinition ideologicalSectionDefinition = ideologicalOrientationDefinition.Sections[j];
						if (simulatedValue >= ideologicalSectionDefinition.MinValue && simulatedValue <= ideologicalSectionDefinition.MaxValue)
						{
							axisInfo.SectionIndex = j;
							return;
						}
						j++;
					}
				}
			}
		}

		/// <summary>
		/// Style tags are cleared first and applied once at the end, so each call reflects only the
		/// current status. Available shows the enact button. Current and Cancelable show a cancel
		/// button on the active side only. Locked shows a non-interactive button with a dependency
		/// message. Unavailable hides the button. Any other status hides it and logs an error.
		/// </summary>
		private void RefreshStatus(ref global::Cyrotor.Mercury.Interop.CivicInfo civicInfo)
		{
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			this.styleTagListeners.ClearTags(false, false);
			CivicStatuses civicStatuses = this.civicsStatus;
			if (civicStatuses != CivicStatuses.Available)
			{
				if (civicStatuses != CivicStatuses.Current && civicStatuses != CivicStatuses.Cancelable)
				{
					if (civicStatuses != CivicStatuses.Locked)
					{
						if (civicStatuses != CivicStatuses.Unavailable)
						{
							this.enactButton.UITransform.Parent.VisibleSelf = false;
							global::Cyrotor.Diagnostics.LogError(string.Format("Not implemented {0}.{1}", "CivicsStatuses", this.civicsStatus));
						}
						else
						{
							this.enactButton.UITransform.Parent.VisibleSelf = false;
						}
					}
					else
					{
						this.enactButton.UITransform.Parent.VisibleSelf = true;
						this.enactButton.UITransform.InteractiveSelf = false;
						this.enactButton.GetTooltip().Message = "%CivicsScreenEnactButtonDecription_DependencyNotMet";
					}
				}
				else
				{
					// The cancel button appears only on the side matching the current empire's
					// active choice. For example, with active choice 1, choice 0 hides the button
					// and takes the Locked tag, while choice 1 shows Cancel.
					bool visibleSelf = this.choiceIndex == (int)civicInfo.ActiveChoiceIndexPerMajorEmpire[(int)empireInfo.EmpireIndex];
					this.enactButton.UITransform.Parent.VisibleSelf = visibleSelf;
					if (visibleSelf)
					{
						this.enactButtonLabel.Text = TextUtils.StartLocalize("%CivicsScreenCancelButtonTitle", 1).AddParam(this.localizedTitle, false).Translate("Cancel '" + this.localizedTitle + "'");
						GameUtils.StringBuilder.Clear();
						TextUtils.StartLocalize("%CivicsScreenCancelButtonDecription").Translate(GameUtils.StringBuilder, null);
						CivicActionFailureFlag cancelFailureFlags = civicInfo.CancelCivicFailureFlags;
						// Failure flags append their reasons after the description, with the
						// formatted influence cost passed as the NotEnoughInfluence parameter. The
						// button is interactive only when no flag is set.
						cancelFailureFlags.GenerateFailures<CivicActionFailureFlag>().AppendParam(CivicActionFailureFlag.NotEnoughInfluence, FormatUtils.FormatCultureCost(empireInfo.CancelCivicInfluenceCost, false)).Translate(GameUtils.StringBuilder, true);
						this.enactButton.UITransform.InteractiveSelf = (cancelFailureFlags == CivicActionFailureFlag.None);
						this.enactButton.GetTooltip().Message = GameUtils.StringBuilder.ToString();
						this.enactPriceLabel.Text = FormatUtils.FormatCultureCost(empireInfo.CancelCivicInfluenceCost, true);
					}
					else
					{
						this.styleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
					}
				}
			}
			else
			{
				// While the other choice is hovered, this side is tagged Refused; hovering this
				// choice or nothing adds no tag.
				if (this.hoveredChoiceIndex >= 0 && this.hoveredChoiceIndex != this.choiceIndex)
				{
					this.styleTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Refused, false, false);
				}
				this.enactButtonLabel.Text = TextUtils.StartLocalize("%CivicsScreenEnactButtonTitle", 1).AddParam(this.localizedTitle, false).Translate("Enact '{0}'");
				GameUtils.StringBuilder.Clear();
				TextUtils.StartLocalize("%CivicsScreenEnactButtonDecription").Translate(GameUtils.StringBuilder, null);
				CivicActionFailureFlag enactFailureFlags = civicInfo.ActivateCivicFailureFlags;
				// Same failure-text build as the cancel branch, but from ActivateCivicFailureFlags
				// and the enact influence cost.
				enactFailureFlags.GenerateFailures<CivicActionFailureFlag>().AppendParam(CivicActionFailureFlag.NotEnoughInfluence, FormatUtils.FormatCultureCost(empireInfo.EnactCivicInfluenceCost, false)).Translate(GameUtils.StringBuilder, true);
				this.enactButton.UITransform.Parent.VisibleSelf = true;
				this.enactButton.UITransform.InteractiveSelf = (enactFailureFlags == CivicActionFailureFlag.None);
				this.enactButton.GetTooltip().Message = GameUtils.StringBuilder.ToString();
				this.enactPriceLabel.Text = FormatUtils.FormatCultureCost(empireInfo.EnactCivicInfluenceCost, true);
			}
			this.styleTagListeners.ApplyTags(false);
		}

		/// <summary>
		/// Lists every major empire other than the local one that the local empire knows and whose
		/// active choice is this one. The pastille table is then sized and refreshed with those
		/// empire indexes.
		/// </summary>
		private void RefreshChoosingEmpirePastilles(ref CivicInfo civicsInfo)
		{
			int empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			this.choosingEmpiresIndexes.Clear();
			int numberOfMajorEmpires = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				if (i != empireIndex && Utils.GameUtils.IsMajorEmpireKnownByLocalEmpire(i) && this.choiceIndex == (int)civicsInfo.ActiveChoiceIndexPerMajorEmpire[i])
				{
					this.choosingEmpiresIndexes.Add(i);
				}
			}
			// Crowded spacing applies above 6 pastilles; for example, 7 empires use
			// crowdedChoosingEmpireSpacing, while 6 use 0.
			this.choosingEmpirePastillesTable1D.Spacing = ((this.choosingEmpiresIndexes.Count > 6) ? this.crowdedChoosingEmpireSpacing : 0f);
			this.choosingEmpirePastillesTable1D.UITransform.ReserveChildren(this.choosingEmpiresIndexes.Count, this.choosingEmpirePastillePrefab, "Item");
			this.choosingEmpirePastillesTable1D.UITransform.RefreshChildren<ChoosingEmpirePastille, int>(this.choosingEmpiresIndexes, new UITransform.RefreshChildDelegate<ChoosingEmpirePastille, int>(this.RefreshChoosingEmpirePastille), null);
		}

		private void RefreshChoosingEmpirePastille(ChoosingEmpirePastille pastille, int empireIndex, int itemIndex)
		{
			pastille.Refresh(empireIndex);
		}

		private void EnactButton_LeftClick(global::Cyrotor.UI.Interactables.IUIButton button)
		{
			// Each handler copies the event to a local before the null check, so a subscriber
			// removed between the check and the call cannot cause a null invocation.
			Action<int> click = this.Click;
			if (click == null)
			{
				return;
			}
			click(this.choiceIndex);
		}

		private void EnactButton_MouseEnter(global::Cyrotor.UI.Interactables.IUIControl source, Vector2 mousePosition)
		{
			Action<bool, int> mouseHover = this.MouseHover;
			if (mouseHover == null)
			{
				return;
			}
			mouseHover(true, this.choiceIndex);
		}

		private void EnactButton_MouseLeave(global::Cyrotor.UI.Interactables.IUIControl source, Vector2 mousePosition)
		{
			Action<bool, int> mouseHover = this.MouseHover;
			if (mouseHover == null)
			{
				return;
			}
			mouseHover(false, this.choiceIndex);
		}

		/// <summary>
		/// Ruler hovers are forwarded as choice hovers only when the civic is Available and the
		/// ruler's axis is the one this choice modifies. CivicInfo is read fresh from the snapshot
		/// by the cached definition name.
		/// </summary>
		private void IdeologicalAxisRuler_MouseHover(bool state, global::Cyrotor.StaticString rulerAxisName)
		{
			int indexOfCivicInfo = Cyrotor.Mercury.Interop.Snapshots.CivicsScreenSnapshot.PresentationData.IndexOfCivicInfo(this.civicsDefinitionName);
			ref CivicInfo civicInfo = ref Cyrotor.Mercury.Interop.Snapshots.CivicsScreenSnapshot.PresentationData.CivicInfo[indexOfCivicInfo];
			if (this.civicsStatus != CivicStatuses.Available)
			{
				return;
			}
			if (civicInfo.Choices[this.choiceIndex].ModifiedIdeologicalAxis != rulerAxisName)
			{
				return;
			}
			Action<bool, int> mouseHover = this.MouseHover;
			if (mouseHover == null)
			{
				return;
			}
			mouseHover(state, this.choiceIndex);
		}
	}
}
