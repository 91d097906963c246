/*
 * Map pin for a point of interest shown by the society cursor, which is a natural or an artificial
 * wonder. Bind colours the stroke, fill and label background by owner and resets the style tags.
 * It then adds the tag for the point's type and fills the tooltip target and label for that kind;
 * any other type gets only the colours. The two tooltip targets are created once and reused, and
 * Unbind unbinds the tooltip and clears both. The style tag listeners are reloaded after the pin
 * loads and unloaded before it unloads.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class CulturePointOfInterestPin : Pin<SocietyCursorSnapshot.Data.PointOfInterest>
	{
		private static class Tags
		{
			/// <summary>
			/// Style tags added in Bind, one per wonder kind.
			/// </summary>
			public static readonly StaticString ArtificialWonder = new StaticString("ArtificialWonder");

			public static readonly StaticString NaturalWonder = new StaticString("NaturalWonder");
		}

		private class NaturalWonderTooltipTarget : TitleAndDescription, IImageProvider, IEffectsProvider
		{
			/// <summary>
			/// Image and effect references exposed through the provider interfaces; Clear resets
			/// them to UITexture.None and null.
			/// </summary>
			public UITexture Image;

			public DatatableElementReference[] EffectDescriptorReferences;

			UITexture IImageProvider.Image
			{
				get
				{
					return this.Image;
				}
			}

			DatatableElementReference[] IEffectsProvider.EffectDescriptorReferences
			{
				get
				{
					return this.EffectDescriptorReferences;
				}
			}

			public override void Clear()
			{
				base.Clear();
				this.Image = UITexture.None;
				this.EffectDescriptorReferences = null;
			}
		}

		[SerializeField]
		private UIRoundImage stroke;

		[SerializeField]
		private UIRoundImage fill;

		[SerializeField]
		private UIAbstractImage labelBackground;

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;

		private ConstructibleItemTooltipTarget artificialWonderTooltipTarget = new ConstructibleItemTooltipTarget();

		private CulturePointOfInterestPin.NaturalWonderTooltipTarget naturalWonderTooltipTarget = new CulturePointOfInterestPin.NaturalWonderTooltipTarget();

		public override bool IsBoundTo(SocietyCursorSnapshot.Data.PointOfInterest presentationInfo)
		{
			// A pin counts as bound only when both tile and definition match, so a different
			// wonder on the same tile is not treated as the same point.
			if (presentationInfo.TileIndex == this.PresentationInfo.TileIndex)
			{
				return presentationInfo.DefinitionName == this.PresentationInfo.DefinitionName;
			}
			return false;
		}

		public override void Bind(SocietyCursorSnapshot.Data.PointOfInterest presentationInfo)
		{
			base.Bind(presentationInfo);
			// An unowned point (negative owner) uses the lesser empire's tertiary colour, and an
			// owned one uses the owner's secondary colour.
			Color orTransparent = (presentationInfo.OwnerIndex < 0) ? GameUtils.GetLesserEmpireInfo().TertiaryColor : GameUtils.GetEmpireColor(presentationInfo.OwnerIndex, EmpireColor.Secondary, false);
			this.stroke.Color = (orTransparent);
			this.fill.Color = (orTransparent);
			this.labelBackground.Color = (orTransparent);
			// Tags are cleared first so a rebound pin drops the previous kind's tag; they are
			// applied once after the switch.
			this.styleTagListeners.ClearTags(false, false);
			switch (presentationInfo.Type)
			{
			case SocietyCursorSnapshot.Data.PointOfInterestType.NaturalWonder:
			{
				this.styleTagListeners.AddTag(CulturePointOfInterestPin.Tags.NaturalWonder, false, false);
				this.BindNaturalWonder(presentationInfo.DefinitionName);
				break;
			}
			case SocietyCursorSnapshot.Data.PointOfInterestType.ArtificialWonder:
			{
				this.styleTagListeners.AddTag(CulturePointOfInterestPin.Tags.ArtificialWonder, false, false);
				this.BindArtificialWonder(presentationInfo.DefinitionName);
				break;
			}
			}
			this.styleTagListeners.ApplyTags(true);
		}

		public override void Unbind()
		{
			this.tooltip.Unbind(true);
			this.artificialWonderTooltipTarget.Clear();
			this.naturalWonderTooltipTarget.Clear();
			base.Unbind();
		}

		protected override void Load()
		{
			base.Load();
			this.styleTagListeners.Reload();
		}

		protected override void Unload()
		{
			this.styleTagListeners.Unload();
			base.Unload();
		}

		private void BindArtificialWonder(StaticString name)
		{
			ArtificialWonderDefinition constructibleDefinition = GameUtils.GetConstructibleDefinition<ArtificialWonderDefinition>(name);
			// For an unknown definition a warning is logged and the method returns without binding
			// the tooltip or setting the label.
			if (constructibleDefinition == null)
			{
				Diagnostics.LogWarning("ArtificialWonder '{0}' does not exist");
				return;
			}
			this.artificialWonderTooltipTarget.Refresh(constructibleDefinition);
			this.tooltip.Bind(TooltipUtils.Constructible, this.artificialWonderTooltipTarget, this);
			this.label.Text = this.artificialWonderTooltipTarget.Title;
		}

		private void BindNaturalWonder(StaticString name)
		{
			NaturalWonderDefinition definition = Databases.GetDatabase<NaturalWonderDefinition>(false)?.GetValue(name);
			if (definition == null)
			{
				Diagnostics.LogWarning("NaturalWonder '{0}' does not exist");
				return;
			}
			// Shared builder from GameUtils, cleared so that it collects only this wonder's text.
			GameUtils.StringBuilder.Clear();
			UIMapper uiMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(name);
			// Without a UI mapper, the raw name becomes the title, error text becomes the
			// description and no image is set.
			if (uiMapper != null)
			{
				this.naturalWonderTooltipTarget.Title = uiMapper.Title;
				GameUtils.StringBuilder.Append(TextUtils.Localize(uiMapper.Description, false));
				this.naturalWonderTooltipTarget.Image = uiMapper.GetImage(Helpers.DataUtils.ImageSize.Tooltip);
			}
			else
			{
				this.naturalWonderTooltipTarget.Title = name.ToString();
				GameUtils.StringBuilder.Append(TextUtils.ErrorText("Missing UIMapper"));
				this.naturalWonderTooltipTarget.Image = UITexture.None;
			}
			// Discoverer and owner lines are appended, each on a new line, only if the game
			// snapshot has info for this wonder and the index in question is non-negative.
			int wonderInfoIndex = Snapshots.GameSnapshot.PresentationData.IndexOfNaturalWonderInfo(name);
			if (wonderInfoIndex >= 0)
			{
				ref NaturalWonderInfo wonderInfo = ref Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo.Data[wonderInfoIndex];
				if (wonderInfo.FirstDiscovererIndex >= 0)
				{
					GameUtils.StringBuilder.AppendInNewLine(TextUtils.Localize("%FirstDiscovereredByTitle", GameUtils.GetEmpireName(wonderInfo.FirstDiscovererIndex, EmpireColor.Secondary, false, false), false), "\n");
				}
				if (wonderInfo.OwnerIndex >= 0)
				{
					GameUtils.StringBuilder.AppendInNewLine(TextUtils.Localize("%BelongsToTitle", GameUtils.GetEmpireName(wonderInfo.OwnerIndex, EmpireColor.Secondary, false, false), false), "\n");
				}
			}
			this.naturalWonderTooltipTarget.Description = GameUtils.StringBuilder.ToString();
			// Effects come from the definition, not from the UI mapper.
			this.naturalWonderTooltipTarget.EffectDescriptorReferences = definition.EffectDescritorReferences;
			this.naturalWonderTooltipTarget.DebugInfo = name.ToString();
			// The tooltip is bound only after every field is set, and the label reuses the title.
			this.tooltip.Bind(TooltipUtils.NaturalWonder, this.naturalWonderTooltipTarget, this);
			this.label.Text = this.naturalWonderTooltipTarget.Title;
		}
	}
}
