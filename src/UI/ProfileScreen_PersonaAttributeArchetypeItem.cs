/*
 * Shows one archetype slot as a title label with a tooltip. The tooltip is bound once in Load to
 * tooltipTarget, and Bind, BindEmptySlot and Unbind then edit that object in place without binding
 * the tooltip again. The category-and-value overload maps through PersonaHelper to an AI archetype
 * and then uses the Archetype overload.
 */
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ProfileScreen_PersonaAttributeArchetypeItem : UIComponent
	{
		public void Unbind()
		{
			this.tooltipTarget.Clear();
			this.title.Text = string.Empty;
		}

		public void BindEmptySlot(OutgameUtils.PersonaAttributeType type)
		{
			// Only the tooltip fields are set here; the title label is left as it is.
			this.tooltipTarget.Title = string.Empty;
			this.tooltipTarget.Description = "%ProfilePersona_ArchetypeEmptySlotDescription";
			this.tooltipTarget.DebugInfo = string.Empty;
		}

		public void Bind(Archetype archetypeName)
		{
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(archetypeName);
			// With no mapper, the title falls back to error text holding the archetype name and
			// the description to error text; the same title goes to both the label and the
			// tooltip.
			string str = ((enumUIMapper != null) ? enumUIMapper.Title : null) ?? Utils.TextUtils.ErrorText(archetypeName.ToString());
			string text = ((enumUIMapper != null) ? enumUIMapper.Description : null) ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			this.title.Text = str;
			this.tooltipTarget.Title = str;
			this.tooltipTarget.Description = text;
			this.tooltipTarget.DebugInfo = archetypeName.ToString();
		}

		public void Bind(PersonaArchetypeCategories archetypeCategory, PersonaArchetypeValue archetypeValue)
		{
			Archetype archetypeName = PersonaHelper.GetAIArchetype(archetypeCategory, archetypeValue);
			this.Bind(archetypeName);
		}

		protected override void Load()
		{
			this.tooltip.LoadIfNecessary();
			base.Load();
			this.tooltip.Bind(TooltipUtils.TitleAndDescription, this.tooltipTarget, null);
		}

		protected override void Unload()
		{
			this.tooltip.Unbind(true);
			base.Unload();
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UITooltip tooltip;

		/// <summary>
		/// A single instance is handed to the tooltip in Load, so later edits change what the
		/// tooltip shows.
		/// </summary>
		private TitleAndDescription tooltipTarget = new TitleAndDescription();
	}
}
