/*
 * Shows one simulation event effect as a capsule with a text label, an optional picture and a
 * tooltip. A static table keyed by effect definition type says which handlers refresh the label,
 * the picture and the tooltip. FillConfig copies the matching entry and plugs any unset handler
 * with a default. Refresh(ref info) runs the label, tooltip and picture handlers in that order,
 * skipping the picture when none is assigned. Tooltip handlers fill one of three target objects
 * owned by the capsule and bind the tooltip to it, so the targets are reused across refreshes
 * until Clear empties them.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SimulationEventEffectCapsule : UIComponent
	{
		/// <summary>
		/// The handlers take the effect info by ref, matching how Refresh receives it; every shown
		/// handler only reads from it.
		/// </summary>
		private delegate void RefreshLabelDelegate(UILabel label, ref SimulationEventEffectInfo effectInfo);

		private delegate void RefreshPictoDelegate(UIImage picto, ref SimulationEventEffectInfo effectInfo);

		private delegate void RefreshTooltipDelegate(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo);

		/// <summary>
		/// One row of the dispatch table: the effect definition type it applies to and the handlers
		/// for that type; a null handler means FillConfig substitutes the default.
		/// </summary>
		private struct Config
		{
			public Type SimulationEventEffectDefinitionType;

			public RefreshLabelDelegate RefreshLabel;

			public RefreshPictoDelegate RefreshPicto;

			public RefreshTooltipDelegate RefreshTooltip;

			/// <summary>
			/// Starts from the effect's own type with no handlers, so an effect type with no table
			/// entry ends up with all three defaults.
			/// </summary>
			public Config(ref SimulationEventEffectInfo effectInfo)
			{
				SimulationEventEffectDefinitionType = effectInfo.SimulationEventEffectDefinitionType;
				RefreshLabel = null;
				RefreshPicto = null;
				RefreshTooltip = null;
			}

			/// <summary>
			/// Overwrites every field of other, including the type, which already matches because
			/// the entry was looked up by that type.
			/// </summary>
			public void CopyTo(ref Config other)
			{
				other.SimulationEventEffectDefinitionType = SimulationEventEffectDefinitionType;
				other.RefreshLabel = RefreshLabel;
				other.RefreshPicto = RefreshPicto;
				other.RefreshTooltip = RefreshTooltip;
			}
		}

		private static readonly Config[] AllConfigs;

		private static readonly Dictionary<Type, int> ConfigIndexPerEffectType;

		private TitleAndDescription titleAndDescriptionTarget = new TitleAndDescription();

		private StatusTooltipTarget statusTooltipTarget = new StatusTooltipTarget();

		private SimulationEventEffectsTooltipTarget simulationEventEffectsTooltipTarget = new SimulationEventEffectsTooltipTarget();

		[SerializeField]
		[Tooltip("Optional")]
		private UIImage picto;

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITooltip tooltip;

		static SimulationEventEffectCapsule()
		{
			// No entry sets RefreshLabel, so every effect uses RefreshLabel_Default; the
			// UnlockAction entry is the one that sets a picture handler, and both status-adding
			// effect types share RefreshTooltip_ApplyStatus.
			AllConfigs = new Config[5]
			{
				new Config
				{
					SimulationEventEffectDefinitionType = typeof(SimulationEventEffect_UnlockAction),
					RefreshPicto = RefreshPicto_UnlockAction,
					RefreshTooltip = RefreshTooltip_UnlockAction
				},
				new Config
				{
					SimulationEventEffectDefinitionType = typeof(SimulationEventEffect_AddEmpireExoticDiplomaticAbility),
					RefreshTooltip = RefreshTooltip_AddEmpireExoticDiplomaticAbility
				},
				new Config
				{
					SimulationEventEffectDefinitionType = typeof(SimulationEventEffect_AddSettlementEventStatus),
					RefreshTooltip = RefreshTooltip_ApplyStatus
				},
				new Config
				{
					SimulationEventEffectDefinitionType = typeof(SimulationEventEffect_ApplyStatus),
					RefreshTooltip = RefreshTooltip_ApplyStatus
				},
				new Config
				{
					SimulationEventEffectDefinitionType = typeof(SimulationEventEffect_AddEmpirePermanentFactionTrait),
					RefreshTooltip = RefreshTooltip_AddEmpirePermanentFactionTrait
				}
			};
			ConfigIndexPerEffectType = new Dictionary<Type, int>();
			ConfigIndexPerEffectType.Clear();
			int i = 0;
			int configCount = AllConfigs?.Length ?? 0;
			while (i < configCount)
			{
				// Dictionary.Add throws on a repeated key, so a definition type may appear in
				// AllConfigs at most once; the stored value is the entry's array index.
				ConfigIndexPerEffectType.Add(AllConfigs[i].SimulationEventEffectDefinitionType, i);
				i++;
			}
		}

		/// <summary>
		/// Returns a struct copy, so filling in defaults leaves the shared table untouched.
		/// Example: an ApplyStatus effect finds index 3 and takes RefreshTooltip_ApplyStatus from
		/// it, while its label and picture fall back to RefreshLabel_Default and
		/// RefreshPicto_Default.
		/// </summary>
		private static Config FillConfig(ref SimulationEventEffectInfo effectInfo)
		{
			Config config = new Config(ref effectInfo);
			if (ConfigIndexPerEffectType.TryGetValue(config.SimulationEventEffectDefinitionType, out var value))
			{
				AllConfigs[value].CopyTo(ref config);
			}
			config.RefreshLabel = config.RefreshLabel ?? new RefreshLabelDelegate(RefreshLabel_Default);
			config.RefreshPicto = config.RefreshPicto ?? new RefreshPictoDelegate(RefreshPicto_Default);
			config.RefreshTooltip = config.RefreshTooltip ?? new RefreshTooltipDelegate(RefreshTooltip_Default);
			return config;
		}

		private static void RefreshLabel_Default(UILabel label, ref SimulationEventEffectInfo effectInfo)
		{
			label.Text = effectInfo.Localization;
		}

		/// <summary>
		/// Effect types without a picture handler hide the picture.
		/// </summary>
		private static void RefreshPicto_Default(UIImage picto, ref SimulationEventEffectInfo effectInfo)
		{
			picto.UITransform.VisibleSelf = false;
		}

		/// <summary>
		/// Effect types without a tooltip handler unbind the tooltip, so a capsule refreshed with
		/// such an effect shows no tooltip.
		/// </summary>
		private static void RefreshTooltip_Default(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo)
		{
			item.tooltip.Unbind(true);
		}

		private static void RefreshPicto_UnlockAction(UIImage picto, ref SimulationEventEffectInfo effectInfo)
		{
			// Takes the picto-sized image from the action's UI mapper, falling back to
			// UITexture.None when there is no mapper or no image, then shows the picture only if
			// the resulting texture is defined.
			picto.Texture = (Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(effectInfo.Action)?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None);
			picto.UITransform.VisibleSelf = picto.Texture.IsDefined;
		}

		private static void RefreshTooltip_UnlockAction(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo)
		{
			// When the effect carries its own localized text, the handler returns without binding
			// or unbinding the tooltip.
			if (effectInfo.HasLocalizationOverride)
			{
				return;
			}
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(effectInfo.Action);
			TitleAndDescription titleAndDescriptionTarget = item.titleAndDescriptionTarget;
			if (enumUIMapper != null)
			{
				titleAndDescriptionTarget.Title = enumUIMapper.Title;
				titleAndDescriptionTarget.Description = enumUIMapper.Description;
			}
			else
			{
				// Without a mapper, the raw action value becomes the title and an error-styled
				// note the description.
				titleAndDescriptionTarget.Title = effectInfo.Action.ToString();
				titleAndDescriptionTarget.Description = "Missing UIMapper".ErrorText();
			}
			// The bound target is the capsule's own TitleAndDescription instance, refilled on each
			// refresh rather than allocated.
			item.tooltip.Bind(TooltipUtils.TitleAndDescription, titleAndDescriptionTarget, null);
		}

		private static void RefreshTooltip_AddEmpireExoticDiplomaticAbility(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo)
		{
			// Same title and description lookup as the unlock-action tooltip, keyed by the exotic
			// diplomatic ability, and with no localization-override check.
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(effectInfo.ExoticDiplomaticAbility);
			TitleAndDescription titleAndDescriptionTarget = item.titleAndDescriptionTarget;
			if (enumUIMapper != null)
			{
				titleAndDescriptionTarget.Title = enumUIMapper.Title;
				titleAndDescriptionTarget.Description = enumUIMapper.Description;
			}
			else
			{
				titleAndDescriptionTarget.Title = effectInfo.ExoticDiplomaticAbility.ToString();
				titleAndDescriptionTarget.Description = "Missing UIMapper".ErrorText();
			}
			item.tooltip.Bind(TooltipUtils.TitleAndDescription, titleAndDescriptionTarget, null);
		}

		private static void RefreshTooltip_ApplyStatus(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo)
		{
			// Fills the status target with the status name and duration before binding it to the
			// status preview tooltip.
			item.statusTooltipTarget.Refresh(effectInfo.StatusName, effectInfo.StatusDuration);
			item.tooltip.Bind(TooltipUtils.StatusCategoryPreview, item.statusTooltipTarget, null);
		}

		private static void RefreshTooltip_AddEmpirePermanentFactionTrait(SimulationEventEffectCapsule item, ref SimulationEventEffectInfo effectInfo)
		{
			SimulationEventEffectsTooltipTarget simulationEventEffectsTooltipTarget = item.simulationEventEffectsTooltipTarget;
			// Title and description come from the entity name's UI mapper, with the same
			// error-text fallback as the other handlers.
			UIMapper uIMapper = effectInfo.EntityName.GetUIMapper();
			if (uIMapper != null)
			{
				simulationEventEffectsTooltipTarget.Title = uIMapper.Title;
				simulationEventEffectsTooltipTarget.Description = uIMapper.Description;
			}
			else
			{
				simulationEventEffectsTooltipTarget.Title = effectInfo.EntityName.ToString();
				simulationEventEffectsTooltipTarget.Description = "Missing UIMapper".ErrorText();
			}
			// The trait's own event effects are copied into the target only when a FactionTrait
			// definition exists for the name.
			FactionTrait definition = effectInfo.EntityName.GetDefinition<FactionTrait>();
			if (definition != null)
			{
				simulationEventEffectsTooltipTarget.CopySimulationEventEffectsFrom(definition.SimulationEventEffects);
			}
			simulationEventEffectsTooltipTarget.DebugInfo = effectInfo.EntityName.ToString();
			item.tooltip.Bind(TooltipUtils.FactionTrait, simulationEventEffectsTooltipTarget, null);
		}

		/// <summary>
		/// Label and tooltip are refreshed first; the picture step runs only when a UIImage is
		/// assigned, since that serialized field is optional and Unity's bool test is false for an
		/// unassigned object.
		/// </summary>
		public void Refresh(ref SimulationEventEffectInfo info)
		{
			Config config = FillConfig(ref info);
			config.RefreshLabel(label, ref info);
			config.RefreshTooltip(this, ref info);
			if ((bool)picto)
			{
				config.RefreshPicto(picto, ref info);
			}
		}

		/// <summary>
		/// Shows plain text with no effect behind it: the picture is hidden and the tooltip is left
		/// as it is.
		/// </summary>
		public void Refresh(string value)
		{
			label.Text = value;
			if ((bool)picto)
			{
				picto.UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Unbinds the tooltip before emptying the three shared targets it may be bound to.
		/// </summary>
		public void Clear()
		{
			tooltip.Unbind(true);
			titleAndDescriptionTarget.Clear();
			statusTooltipTarget.Clear();
			simulationEventEffectsTooltipTarget.Clear();
		}

		public void SetAnchorMode(UITooltipAnchorMode tooltipAnchorMode)
		{
			tooltip.AnchorMode = tooltipAnchorMode;
		}
	}
}
