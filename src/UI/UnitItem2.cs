/*
 * Drives one unit slot through four states: locked, empty, filled with a live unit, or previewing
 * a unit definition. Each Bind variant records the state first, restyles the slot from a
 * state-indexed tag table, sets portrait and tooltip, and shows the slot. Unbind hides the slot
 * and resets every field to its sentinel value. Load finds the child appendix components and binds
 * them to this item; callers reach them through Appendix<T>() and refresh them, and some
 * appendices read UnitItemState back. Refresh rebinds only when the empire or unit definition
 * changes, then rewrites the tutorial tags for veterancy.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI {
	public class UnitItem2 : Cyrotor.UI.Windows.UIShowable
	{
		/// <summary>
		/// Holds one tag array per state, indexed by the state's int value; None (-1) has no entry.
		/// </summary>
		public static readonly Cyrotor.StaticString[][] StyleTagsPerState;

		static UnitItem2()
		{
			// Subtracts one for None, so the five enum values give four entries, indices 0 to 3,
			// covering Locked through Preview.
			int stateCount = System.Enum.GetValues(typeof(UnitItem2.UnitItemStates)).Length - 1;
			StyleTagsPerState = new Cyrotor.StaticString[stateCount][];
			StyleTagsPerState[(int)UnitItemStates.Locked] = new Cyrotor.StaticString[] { Helpers.StyleAdditionalTagsIdentifiers.Locked };
			StyleTagsPerState[(int)UnitItemStates.Empty] = new Cyrotor.StaticString[] { Helpers.StyleAdditionalTagsIdentifiers.Empty };
			StyleTagsPerState[(int)UnitItemStates.Filled] = new Cyrotor.StaticString[] { Helpers.StyleAdditionalTagsIdentifiers.Filled };
			StyleTagsPerState[(int)UnitItemStates.Preview] = new Cyrotor.StaticString[] { Helpers.StyleAdditionalTagsIdentifiers.Preview };
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID
		{
			get;
			private set;
		}

		public UnitItem2.UnitItemStates UnitItemState
		{
			get
			{
				return currentUnitItemState;
			}
		}

		public Cyrotor.UI.UITransform TooltipAnchor
		{
			get
			{
				return tooltip.Anchor;
			}
		}

		public bool IsBoundToUnitGUID(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID)
		{
			return SimulationEntityGUID == unitGUID;
		}
		
		public bool IsBoundToUnitDefinition(Cyrotor.StaticString unitDefinitionName)
		{
			return this.unitDefinitionName == unitDefinitionName;
		}
		
		/// <summary>
		/// Resets to the state's own tags without applying them, adds the extra tag, then applies
		/// once. The result is the state tag plus this tag, and any extra tag added earlier is
		/// dropped.
		/// </summary>
		public void ApplyNewTag(Cyrotor.StaticString tag, bool instant = false)
		{
			SetStateStyle(false, instant);
			styleTagsListeners.AddTag(tag, false, instant);
			styleTagsListeners.ApplyTags(instant);
		}

		/// <summary>
		/// Leaves only the current state's tags, which removes any tag added by ApplyNewTag.
		/// </summary>
		public void ClearAdditionalStyles(bool apply = true, bool instant = false)
		{
			SetStateStyle(apply, instant);
		}
		
		public void SetTooltipAnchor(Cyrotor.UI.UITransform uiTransform)
		{
			tooltip.Anchor = uiTransform;
			
			// appendices is null until Load runs, so the count falls back to zero.
			for (int i = 0, n = appendices?.Length ?? 0; i < n; i++)
			{
				appendices[i].SetTooltipAnchorFromUnitItem(uiTransform);
			}
		}
		
		public void Bind(int empireIndex, Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID, Cyrotor.StaticString unitDefinitionName)
		{
			ownerEmpireIndex = empireIndex;
			currentUnitItemState = UnitItemStates.Filled;
			// Must follow the state assignment, because SetStateStyle indexes the tag table by
			// UnitItemState.
			SetStateStyle(apply : true);
			SimulationEntityGUID = simulationEntityGUID;
			this.unitDefinitionName = unitDefinitionName;
			
			ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(this.unitDefinitionName);
			
			// Falls back to a white texture when no UI mapper exists for the definition or the
			// mapper yields no image.
			portrait.Texture = (uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Small)) ?? Cyrotor.UI.UITexture.White;
			
			// Comes after the empire, GUID and definition fields are set, because BindTooltip
			// copies them into the tooltip target.
			BindTooltip(Helpers.TooltipUtils.Unit, uiMapper);
			
			// A filled slot hides the lock appendix.
			Appendix<UnitItemAppendix_Lock>()?.Refresh(false);
			
			Show(false);
		}
		
		public void BindAsEmpty(bool instant = false)
		{
			currentUnitItemState = UnitItemStates.Empty;
			SetStateStyle(apply : true);
			// With the name cleared, IsBoundToUnitDefinition fails for any real definition, and
			// the next Refresh with a definition rebinds.
			unitDefinitionName = StaticString.Empty;
			
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
			}
			
			UnbindTooltip();
			
			Appendix<UnitItemAppendix_Lock>()?.Refresh(false);
			
			// Empty and locked slots stop taking pointer input on the item itself.
			UITransform.InteractiveSelf = false;
			
			Show(false);
		}
		
		public void BindAsLocked(bool instant = false)
		{
			currentUnitItemState = UnitItemStates.Locked;
			SetStateStyle(apply : true);
			unitDefinitionName = StaticString.Empty;
			
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
			}
			
			// Locked slots keep the tooltip bound and only replace its message.
			tooltip.Message = "%ArmyScreenLockedSlotDescription";
			
			// Shows the lock appendix only for locked slots.
			Appendix<UnitItemAppendix_Lock>()?.Refresh(true);
			
			UITransform.InteractiveSelf = false;
			
			Show(false);
		}
		
		public void BindAsPreview(int empireIndex, Cyrotor.Mercury.Data.Simulation.UnitDefinition unitDefinition, bool instant = false)
		{
			ownerEmpireIndex = empireIndex;
			currentUnitItemState = UnitItemStates.Preview;
			SetStateStyle(apply : true);
			unitDefinitionName = unitDefinition.Name;
			
			ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(unitDefinitionName);
			
			portrait.Texture = (uiMapper?.GetImage(Helpers.DataUtils.ImageSize.Small)) ?? Cyrotor.UI.UITexture.White;
			
			// A preview has a definition but no live unit, so the constructible tooltip class is
			// used, and BindTooltip turns on the preview brick.
			BindTooltip(Helpers.TooltipUtils.Constructible, uiMapper);
			
			Show(false);
		}

		public virtual void Unbind(bool instant = false)
		{
			// Hides first, then resets the owner to -1, the GUID to Zero and the name to empty;
			// these sentinels make the next Refresh detect a change and rebind.
			Hide(instant);

			UnbindTooltip();
			
			ownerEmpireIndex = -1;
			SimulationEntityGUID = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			unitDefinitionName = Cyrotor.StaticString.Empty;
			currentUnitItemState = UnitItem2.UnitItemStates.None;

			// Hides every appendix; each appendix's own Refresh decides when it becomes visible
			// again.
			for (int i = 0, n = appendices?.Length ?? 0; i < n; i++)
			{
				appendices[i].UITransform.VisibleSelf = false;
			}
			
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
			}
			
			if (portrait.Stamp.IsLoaded)
			{
				portrait.Stamp.ClearTags();
			}
		}

		public void Refresh(int empireIndex, Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID, Cyrotor.StaticString unitDefinitionName, Cyrotor.FixedPoint veterancyLevel)
		{
			// Only a change of empire or definition name rebinds. For example, after Unbind the
			// owner is -1, so any real empire index forces Bind. An unchanged pair skips the
			// rebind and keeps the earlier GUID and tooltip.
			if (empireIndex != ownerEmpireIndex || this.unitDefinitionName != unitDefinitionName)
			{
				Unbind(instant : true);
				Bind(empireIndex, simulationEntityGUID, unitDefinitionName);
			}

			// Any level above zero, such as 0.5, counts as veteran.
			bool isVeteran = veterancyLevel > 0;
			
			// Stamp tags are rebuilt from scratch: the enabled tag, plus the veteran tag when the
			// unit is veteran.
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
				
				Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
				
				if (isVeteran)
					Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.VeteranUnitTag);
			}
			
			if (portrait.Stamp.IsLoaded) 
			{
				portrait.Stamp.ClearTags();
				portrait.Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
				
				// The portrait gets the veteran tag only when a veterancy appendix exists among
				// the children.
				if (Appendix<UnitItemAppendix_Veterancy>() != null && isVeteran)
					portrait.Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.VeteranUnitTag);
			}
		}
		
		/// <summary>
		/// Returns the first appendix of type TAppendix in load order, or null when none matches or
		/// before Load.
		/// </summary>
		public TAppendix Appendix<TAppendix>()
			where TAppendix : class, IUnitItemAppendix
		{
			for (int i = 0, n = appendices?.Length ?? 0; i < n; i++)
			{
				if (appendices[i] is TAppendix appendix)
				{
					return appendix;
				}
			}
			
			return null;
		}
		
		#region MonoBehaviour
		
		protected override void Load()
		{
			base.Load();
			
			styleTagsListeners.Reload();
			// Collects the appendix components found in children at load time.
			appendices = GetComponentsInChildren<IUnitItemAppendix>();
			
			for (int i = 0, n = appendices?.Length ?? 0; i < n; i++)
			{
				// Each appendix is loaded, given this item, and hidden until its own Refresh shows
				// it.
				appendices[i].LoadIfNecessary();
				appendices[i].Bind(this);
				appendices[i].UITransform.VisibleSelf = false;
			}
		}
		
		protected override void Unload()
		{
			styleTagsListeners.Unload();
			
			for (int i = 0, n = appendices?.Length ?? 0; i < n; i++)
			{
				// Unbinds each appendix before the array is dropped, so it releases its item
				// reference and handlers.
				appendices[i]?.Unbind();
			}
			
			appendices = null;
			
			base.Unload();
		}

		#endregion

		private void BindTooltip(Cyrotor.UI.Tooltips.UITooltipClassDefinition tooltipClassDefinition, Cyrotor.UI.UIMapper uiMapper = null)
		{
			// Mapper data is bound only when a mapper exists; the fields below are set either way.
			if (uiMapper != null)
			{
				UnitItemTooltipTarget.Bind(uiMapper, unitDefinitionName);
			}
			
			UnitItemTooltipTarget.EmpireIndex = ownerEmpireIndex;
			UnitItemTooltipTarget.ConstructibleDefinition = Utils.GameUtils.MilitaryForce.GetUnitDefinition(unitDefinitionName);
			UnitItemTooltipTarget.UnitGUID = SimulationEntityGUID;
			// The preview brick shows only in Preview state, so the state must be set before this
			// call.
			UnitItemTooltipTarget.ShowUnitPreviewBrick = (UnitItemState == UnitItemStates.Preview);
			
			tooltip.Bind(tooltipClassDefinition, UnitItemTooltipTarget, UnitItemTooltipTarget);
		}
		
		private void UnbindTooltip()
		{
			UnitItemTooltipTarget.Clear();
			
			tooltip.Unbind(false);
		}
		
		/// <summary>
		/// Passing apply as false lets a caller add more tags before a single ApplyTags.
		/// UnitItemState must not be None here, since -1 falls outside StyleTagsPerState.
		/// </summary>
		private void SetStateStyle(bool apply, bool instant = false)
		{
			styleTagsListeners.ClearTags(false, instant);
			styleTagsListeners.AddTags(StyleTagsPerState[(int)UnitItemState], false, instant);
			if (apply)
			{
				styleTagsListeners.ApplyTags(instant);
			}
		}

        #region Serialized

        [UnityEngine.SerializeField]
		protected Cyrotor.UI.Renderers.UIAbstractImage portrait;
		[UnityEngine.SerializeField]
		protected Cyrotor.UI.Interactables.UITooltip tooltip;
		[UnityEngine.SerializeField]
		protected StyleAdditionalTagListeners styleTagsListeners;

        #endregion
        
        #region Private Variables

        private IUnitItemAppendix[] appendices;
        private Cyrotor.StaticString unitDefinitionName = Cyrotor.StaticString.Empty;
		
		#endregion
		
		#region NonSerialized
		
		[System.NonSerialized]
		public readonly UnitItemTooltipTarget UnitItemTooltipTarget = new UnitItemTooltipTarget();

		[System.NonSerialized]
		private UnitItem2.UnitItemStates currentUnitItemState = UnitItem2.UnitItemStates.None;
		/// <summary>
		/// -1 means no owner; Unbind restores this value.
		/// </summary>
		[System.NonSerialized]
		private int ownerEmpireIndex = -1;

		#endregion

		#region Nested Types

		public enum UnitItemStates
		{
			None = -1,
			Locked = 0,
			Empty = 1,
			Filled = 2,
			Preview = 3,
		}

        #endregion
    }
}
