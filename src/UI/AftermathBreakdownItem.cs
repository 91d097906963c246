/*
 * Shows one line of a battle aftermath breakdown: a picture, a value and a tooltip for one
 * AftermathBreakdownItemType. Bind resolves the type's UIMapper and picture. UpdateVisibility
 * decides whether the line shows at all, and Refresh then writes the value and tooltip only when
 * the line is visible. The single-value overloads show an amount, and the before/after overloads
 * show the share lost. Callers must call UpdateVisibility before Refresh with the same values.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI.Renderers;
using Utils = Cyrotor.Mercury.UI.Utils;
using H = Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class AftermathBreakdownItem : Cyrotor.Mercury.UI.AbstractAftermathBreakdownItem
	{
		#region fields

		[UnityEngine.SerializeField] private UIImage picto;
		[UnityEngine.SerializeField] private UILabel value;
		[UnityEngine.SerializeField] private Cyrotor.UI.Interactables.UITooltip tooltip;

		/// <summary>
		/// Chooses the tooltip branch. Unbind resets it to None, which leaves the tooltip message
		/// empty.
		/// </summary>
		[System.NonSerialized] private AftermathBreakdownItemType aftermathBreakdownItemType;
		private Cyrotor.UI.UIMapper aftermathBreakdownItemTypeUIMapper;
		/// <summary>
		/// Set only by the three-argument Bind. When present, it takes over the picture, the
		/// bound-name match and the unit class name in the tooltip.
		/// </summary>
		private Cyrotor.UI.UIMapper additionalUIMapper;

		#endregion

		#region properties

		#endregion

		#region methods

		/// <summary>
		/// When an extra mapper is bound, only its name counts, so a unit class line is matched by
		/// its class rather than by its breakdown type.
		/// </summary>
		public override bool IsBoundTo(Cyrotor.StaticString name)
		{
			if (this.additionalUIMapper != null)
			{
				return name == this.additionalUIMapper.Name;
			}
			return this.aftermathBreakdownItemTypeUIMapper.Name == name;
		}

		public void Bind(AftermathBreakdownItemType aftermathBreakdownItemType)
		{
			this.aftermathBreakdownItemType = aftermathBreakdownItemType;

			this.aftermathBreakdownItemTypeUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(aftermathBreakdownItemType);
			// Falls back to a white texture when the enum value has no mapper.
			this.picto.Texture = this.aftermathBreakdownItemTypeUIMapper?.GetImage(H.DataUtils.ImageSize.Picto) ?? Cyrotor.UI.UITexture.White;
		}

		public void Bind(AftermathBreakdownItemType aftermathBreakdownItemType, Cyrotor.UI.UIMapper additionalUIMapper, Cyrotor.StaticString pictoSize = null)
		{
			this.aftermathBreakdownItemType = aftermathBreakdownItemType;
			this.aftermathBreakdownItemTypeUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(aftermathBreakdownItemType);
			this.additionalUIMapper = additionalUIMapper;

			// The picture comes from the extra mapper at the requested size. The type mapper is
			// still kept because the tooltip text reads its Description.
			this.picto.Texture = additionalUIMapper?.GetImage(pictoSize) ?? Cyrotor.UI.UITexture.White;
		}

		public override void Unbind()
		{
			this.aftermathBreakdownItemType = AftermathBreakdownItemType.None;
			this.additionalUIMapper = null;
		}

		public bool UpdateVisibility(Cyrotor.FixedPoint after)
		{
			// Shown only for a positive amount; zero or a negative amount hides the line.
			bool visibility = after > Cyrotor.FixedPoint.Zero;
			UITransform.VisibleSelf = visibility;

			return visibility;
		}

		public bool UpdateVisibility(Cyrotor.FixedPoint before, Cyrotor.FixedPoint after)
		{
			// Shown only when something was lost from a positive start. For example, before 10 and
			// after 4 is shown, while before 10 and after 10, or before 0, is hidden.
			bool visibility = before > Cyrotor.FixedPoint.Zero && after < before;
			UITransform.VisibleSelf = visibility;

			return visibility;
		}

		public void Refresh(Cyrotor.FixedPoint after)
		{
			// Hidden lines skip formatting entirely, so visibility must be updated before this
			// call.
			if (!UITransform.VisibleSelf)
			{
				return;
			}

			this.value.Text = Utils.FormatUtils.FormatAmount(after);
			// Passes zero as the before value; only the CombatStrength and Health tooltips read
			// it.
			this.RefreshTooltipMessage(Cyrotor.FixedPoint.Zero, after);
		}

		public void Refresh(Cyrotor.FixedPoint before, Cyrotor.FixedPoint after)
		{
			// This return keeps the division below from seeing zero, because UpdateVisibility only
			// shows the line when before is positive.
			if (!UITransform.VisibleSelf)
			{
				return;
			}

			// Share lost, e.g. before 10 and after 4 give (10 - 4) / 10 = 0.6.
			Cyrotor.FixedPoint partialValue = (before - after) / before;
			this.value.Text = Utils.FormatUtils.FormatAmount(partialValue, false, H.Rounding.NEAREST, false, 0, true);
			this.RefreshTooltipMessage(before, after);
		}

		private void RefreshTooltipMessage(Cyrotor.FixedPoint before, Cyrotor.FixedPoint after)
		{
			// Without a type mapper there is no Description to localize, so an error text is shown
			// instead.
			if (this.aftermathBreakdownItemTypeUIMapper == null)
			{
				tooltip.Message = Utils.TextUtils.ErrorText($"Missing UIMapper for {this.aftermathBreakdownItemType.GetType().Name} value:'{this.aftermathBreakdownItemType}'.");
				return;
			}

			string tooltipMessage = string.Empty;
			switch (this.aftermathBreakdownItemType)
			{
			case AftermathBreakdownItemType.CombatStrength:
				tooltipMessage = Utils.TextUtils.Localize(this.aftermathBreakdownItemTypeUIMapper.Description,
					before.Format(),
					after.Format());
				break;
			case AftermathBreakdownItemType.Health:
				tooltipMessage = Utils.TextUtils.Localize(this.aftermathBreakdownItemTypeUIMapper.Description,
					before.Format(0, true),
					after.Format(0, true));
				break;
			case AftermathBreakdownItemType.UnitClass:
				string unitClassName = this.additionalUIMapper != null ? Utils.TextUtils.Localize(this.additionalUIMapper.Title) : Utils.TextUtils.ErrorText("Missing UIMapper");
				// Both slots of the two-parameter array are assigned before Localize: the
				// formatted amount first, then the class name.
				Cyrotor.Framework.Localization.LocalizedStringParameter[] localizationParameters = Utils.TextUtils.LocalizationParametersByLength[2];
				localizationParameters[0] = new Cyrotor.Framework.Localization.LocalizedStringParameter()
				{
					FloatValue = (float)after,
					StringValue = Utils.FormatUtils.FormatAmount(after),
				};
				localizationParameters[1] = new Cyrotor.Framework.Localization.LocalizedStringParameter()
				{
					FloatValue = (float)after,
					StringValue = unitClassName,
				};
				tooltipMessage = Utils.TextUtils.Localize(this.aftermathBreakdownItemTypeUIMapper.Description, localizationParameters);
				break;
			case AftermathBreakdownItemType.ConstructibleCategory:
			case AftermathBreakdownItemType.Settlement:
			case AftermathBreakdownItemType.Territory:
				tooltipMessage = this.GetDefaultTooltipMessage(this.aftermathBreakdownItemTypeUIMapper.Description, after);
				break;

			// None, as left by Unbind, keeps the empty message.
			case AftermathBreakdownItemType.None:
				break;

			default:
				Cyrotor.Diagnostics.LogError($"{this.aftermathBreakdownItemType.GetType().Name} value:'{this.aftermathBreakdownItemType}' should be handled.");
				break;
			}
			tooltip.Message = tooltipMessage;
		}

		/// <summary>
		/// Builds one parameter that carries both the formatted text and the float value of the
		/// amount, for the description to use.
		/// </summary>
		private string GetDefaultTooltipMessage(string description, Cyrotor.FixedPoint parameterValue)
		{
			Cyrotor.Framework.Localization.LocalizedStringParameter localizedStringParameter = new Cyrotor.Framework.Localization.LocalizedStringParameter()
			{
				StringValue = Utils.FormatUtils.FormatAmount(parameterValue),
				FloatValue = (float)parameterValue,
			};
			return Utils.TextUtils.Localize(description, ref localizedStringParameter);
		}

		#endregion
	}
}
