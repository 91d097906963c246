/*
 * A settings row wrapping a UISlider with a filling bar, a text field for typed entry and a value
 * label. Bind sets range, step, label format and callback, and Load subscribes to slider changes,
 * thumb release and the text field's focus and validation; Unload removes them. Every path ends in
 * SetValue, which redraws the slider, filling and label only for a changed value, then reports to
 * the callback and the owning SettingsPanel unless silent. With updateOnRelease, dragging updates
 * silently and one report is sent when the thumb is released.
 */
using System.Globalization;

using Cyrotor;

using UnityEngine;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;


namespace Cyrotor.Mercury.UI
{
	public class SettingSlider : SettingItem
	{
		[SerializeField]
		private UISlider slider;
		[SerializeField]
		private UITransform sliderFilling;
		[SerializeField]
		private UITextField valueTextField;
		[SerializeField]
		private UILabel valueLabel;

		private System.Action<float> valueChangeCallback;
		private ShowText showText;
		private bool updateOnRelease;

		/// <summary>
		/// PositiveInfinity means no value yet: no finite value compares approximately equal to it,
		/// so the first SetValue always redraws; Unbind restores it.
		/// </summary>
		private float currentValue = float.PositiveInfinity;

		public IUISlider UISlider => this.slider;

		public event System.Action DragCompleted;

		public enum ShowText
		{
			None,
			Float,
			Int,
			Percent
		}


		public override void SetInteractive(bool value, UIFailureFlags failureFlags = UIFailureFlags.None)
		{
			base.SetInteractive(value, failureFlags);

			this.valueTextField.UITransform.InteractiveSelf = value;
		}
		/// <summary>
		/// The slider moves to its value at once, so instant changes nothing here.
		/// </summary>
		public void SetValue(float value, bool silent = false, bool updateTooltip = true, bool forceUpdate = false, bool instant = true)
		{
			// Redrawing is skipped for an unchanged value unless forceUpdate, but the callback and
			// panel notification below still run when not silent.
			if (forceUpdate || !Mathf.Approximately(value, this.currentValue))
			{
				this.currentValue = value;
				this.slider.SetCurrentValue(this.currentValue);

				// The right anchor is the value's fraction of the range, read back from the
				// slider; e.g. min 0, max 200, value 50 gives 0.25.
				this.sliderFilling.RightAnchor = this.sliderFilling.RightAnchor.SetPercent((this.slider.CurrentValue - this.slider.Min) / (this.slider.Max - this.slider.Min));

				if (this.showText == ShowText.Float)
				{
					this.valueLabel.Text = Utils.FormatUtils.FormatAmount(this.currentValue);
				}
				else if (this.showText == ShowText.Int)
				{
					this.valueLabel.Text = Utils.FormatUtils.FormatAmount(this.currentValue, false, Rounding.Standard, false, 0);
				}
				else if (this.showText == ShowText.Percent)
				{
					// The value is not multiplied by 100, so 75 is labelled as 75 followed by a
					// percent sign.
					this.valueLabel.Text = Utils.FormatUtils.FormatAmount(this.currentValue, false, Rounding.AlmostOne, false, 0) + "%";
				}
				else
				{
					this.valueLabel.Text = string.Empty;
				}
			}

			if (!silent)
			{
				// Passes the requested value; it equals currentValue whenever the redraw block
				// ran.
				this.valueChangeCallback?.Invoke(value);

				if (this.SettingsPanel != null)
				{
					this.SettingsPanel.OnValueChanged(this);
				}
			}
			if (updateTooltip)
			{
				this.RefreshTooltipTarget();
			}
		}

		internal void Bind(StaticString name, float min, float max, float step, ShowText showText, SettingsPanel settingsPanel, System.Action<float> valueChangeCallback, bool updateOnRelease = false)
		{
			this.Bind(name, settingsPanel);
			this.valueChangeCallback = valueChangeCallback;
			this.showText = showText;
			this.updateOnRelease = updateOnRelease;

			this.slider.Min = min;
			this.slider.Max = max;
			this.slider.Step = step;

			this.valueTextField.UITransform.VisibleSelf = this.showText != ShowText.None;
			// The field's own label starts hidden and the value label shows instead, until the
			// field gains focus.
			this.valueTextField.Label.UITransform.VisibleSelf = false;
			this.valueLabel.UITransform.VisibleSelf = this.showText != ShowText.None;

			// The tag joins category, name and Slider, e.g. category Audio and name Volume give
			// AudioVolumeSlider; Unbind clears it.
			this.slider.Stamp.AddTag(new StaticString($"{settingsPanel.SettingCategoryName}{name}Slider"));
		}
		/// <summary>
		/// Lighter variant that leaves the base item's name and panel, label visibility and tags
		/// untouched.
		/// </summary>
		internal void Bind(float min, float max, float step, ShowText showText, System.Action<float> valueChangeCallback, bool updateOnRelease = false)
		{
			this.valueChangeCallback = valueChangeCallback;
			this.showText = showText;
			this.updateOnRelease = updateOnRelease;

			this.slider.Min = min;
			this.slider.Max = max;
			this.slider.Step = step;
		}
		internal override void Unbind()
		{
			this.slider.Stamp.ClearTags();

			// Restores a 0 to 100 range with step 1 before the item is rebound or released to the
			// pool.
			this.slider.Min = 0f;
			this.slider.Max = 100f;
			this.slider.Step = 1f;

			this.valueChangeCallback = null;
			this.currentValue = float.PositiveInfinity;

			base.Unbind();
		}

		protected override void Load()
		{
			// Children load before this item and before their events are subscribed; the Thumb may
			// be null and is guarded the same way in Unload.
			this.slider.LoadIfNecessary();
			this.valueTextField.LoadIfNecessary();

			base.Load();

			this.slider.ValueChange += this.Slider_ValueChange;
			if (this.slider.Thumb != null)
			{
				this.slider.Thumb.DragComplete += SliderThumb_DragComplete;
			}
			this.valueTextField.TextValidation += this.ValueTextField_TextValidation;
			this.valueTextField.FocusGain += this.ValueTextField_FocusGain;
			this.valueTextField.FocusLoss += this.ValueTextField_FocusLoss;
		}
		protected override void Unload()
		{
			this.slider.ValueChange -= this.Slider_ValueChange;
			if (this.slider.Thumb != null)
			{
				this.slider.Thumb.DragComplete -= SliderThumb_DragComplete;
			}
			this.valueTextField.TextValidation -= this.ValueTextField_TextValidation;
			this.valueTextField.FocusGain -= this.ValueTextField_FocusGain;
			this.valueTextField.FocusLoss -= this.ValueTextField_FocusLoss;

			base.Unload();
		}

		private void Slider_ValueChange(IUISlider slider, float value)
		{
			// With updateOnRelease the drag is silent and skips the tooltip, leaving the report to
			// SliderThumb_DragComplete; otherwise each change reports and refreshes the tooltip.
			this.SetValue(value, this.updateOnRelease, !this.updateOnRelease);
		}

		private void SliderThumb_DragComplete(IUIDragArea dragArea, Vector2 mousePos)
		{
			if (this.updateOnRelease)
			{
				// Reports the final value once; DragCompleted fires whether or not updateOnRelease
				// is set.
				this.SetValue(this.slider.CurrentValue, false, true, false);
			}

			this.DragCompleted?.Invoke();
		}

		private void ValueTextField_FocusGain(IUIControl control)
		{
			// Focus changes are ignored while the item is not globally interactive.
			if (!this.TransformInteractiveGlobally)
				return;
				
			// Clears the field so typing starts empty, and swaps the value label for the field's
			// label while editing.
			this.valueTextField.ReplaceText(string.Empty);

			this.valueTextField.Label.UITransform.VisibleSelf = true;
			this.valueLabel.UITransform.VisibleSelf = false;
		}
		private void ValueTextField_FocusLoss(IUIControl control)
		{
			if (!this.TransformInteractiveGlobally)
				return;
					
			this.valueTextField.Label.UITransform.VisibleSelf = false;
			this.valueLabel.UITransform.VisibleSelf = true;
		}
		private void ValueTextField_TextValidation(IUITextField textField, string newText)
		{
			float newValue = 0f;

			// Accepts a comma or dot as decimal separator under invariant culture, so "1,5"
			// becomes 1.5; out-of-range numbers are clamped, unparsable text leaves the value
			// unchanged.
			if (float.TryParse(newText.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out newValue))
			{
				this.SetValue(Mathf.Clamp(newValue, this.slider.Min, this.slider.Max), false, true, false);
			}
		}

		protected override string ComputeSpecificDescription()
		{
			// With ShowText.None the label is empty, so the item adds no current-value line to its
			// description.
			if (!string.IsNullOrEmpty(this.valueLabel.Text))
			{
				return Utils.TextUtils.Localize("%SystemSettingCurrentTitle", this.valueLabel.Text);
			}

			return string.Empty;
		}

	}
}
