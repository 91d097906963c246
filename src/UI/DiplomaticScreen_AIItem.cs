/*
 * Displays one entry of the diplomatic AI feedback lists as an icon, a label and a tooltip, all
 * filled from a UIMapper. When no mapper is given, the label and tooltip show error text built
 * from the entry's name. The tooltip is bound once in Load to a private target object, and Refresh
 * only changes that object's fields, so the tooltip shows whatever was set last.
 */
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_AIItem : UIComponent
	{
		public void Refresh(UIMapper uiMapper, string name, SimulationEventEffect[] simulationEventEffects = null)
		{
			if (this.picto != null)
			{
				// Uses the picto-sized image when a mapper exists, and UITexture.None otherwise.
				this.picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
				// The image component is enabled only when a texture is actually defined.
				this.picto.enabled = this.picto.TextureRef.IsDefined;
			}
			if (this.label != null)
			{
				this.label.Text = (uiMapper?.Title ?? Utils.TextUtils.ErrorText(name));
			}
			if (uiMapper != null)
			{
				this.tooltipTarget.Title       = uiMapper.Title;
				this.tooltipTarget.Description = uiMapper.Description;
			}
			else
			{
				this.picto.Texture             = UITexture.None;
				this.tooltipTarget.Title       = Utils.TextUtils.ErrorText(name);
				this.tooltipTarget.Description = Utils.TextUtils.ErrorText("Missing UIMapper");
			}
			// The raw name is always kept as debug info, whichever branch ran.
			this.tooltipTarget.DebugInfo = name;
			int effectCount = (simulationEventEffects != null) ? simulationEventEffects.Length : 0;
			if (effectCount > 0)
			{
				// The effects are copied into the target's own array, which is resized to fit, so
				// the target keeps its own copy of the values.
				Array.Resize<SimulationEventEffect>(ref this.tooltipTarget.SimulationEventEffects, effectCount);
				Array.Copy(simulationEventEffects, this.tooltipTarget.SimulationEventEffects, effectCount);
				// When effects are present, the description is blanked so the tooltip shows the
				// effects instead.
				this.tooltipTarget.Description = string.Empty;
				return;
			}
			// With no effects, stale effects from an earlier refresh are dropped.
			this.tooltipTarget.SimulationEventEffects = null;
		}

		public void Clear()
		{
		}

		protected override void Load()
		{
			base.Load();
			// Binds the tooltip to the same target instance that Refresh updates.
			this.tooltip.Bind(TooltipUtils.DiplomaticAIFeedback, this.tooltipTarget, null);
		}

		protected override void Unload()
		{
			// The tooltip is unbound before the base unload runs, which mirrors the order used in
			// Load.
			this.tooltip.Unbind(true);
			base.Unload();
		}
	#region Inspector
	
	#pragma warning disable 0649
	
	[SerializeField]
	private UIImage picto;
	
	[SerializeField]
	private UILabel label;
	
	[SerializeField]
	private UITooltip tooltip;
	
	#pragma warning restore 0649
	
	#endregion 
		private DiplomaticScreen_AIItem.TooltipTarget tooltipTarget = new DiplomaticScreen_AIItem.TooltipTarget();
		/// <summary>
		/// Exposes the public effects field through the provider interface that the tooltip reads.
		/// </summary>
		private class TooltipTarget : TitleAndDescription, ISimulationEventEffectsProvider
		{
			public SimulationEventEffect[] SimulationEventEffects;

			SimulationEventEffect[] ISimulationEventEffectsProvider.SimulationEventEffects
			{
				get
				{
					return this.SimulationEventEffects;
				}
			}
		}
	}
}
