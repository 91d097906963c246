// Stand-in for the maker's UI slider: holds its value within its bounds.
using System;

namespace Cyrotor.UI.Interactables
{
	public class UISlider : UIControl, IUISlider
	{
		private float currentValue;

		public event Action<IUISlider, float> ValueChange;

		public float CurrentValue
		{
			get
			{
				return this.currentValue;
			}
		}

		public float Min { get; set; }

		public float Max { get; set; } = 1f;

		public float Step { get; set; }

		public UIDragArea Thumb { get; set; }

		public bool IsDragging { get; private set; }

		public void CancelDrag()
		{
			this.IsDragging = false;
		}

		public void CancelDrag(ref InputEvent inputEvent)
		{
			this.IsDragging = false;
		}

		public void SetCurrentValue(float value, bool notify = true, bool instant = false)
		{
			if (value < this.Min)
			{
				value = this.Min;
			}

			if (value > this.Max)
			{
				value = this.Max;
			}

			if (this.Step > 0f)
			{
				value = this.Min + (float)Math.Round((value - this.Min) / this.Step) * this.Step;
			}

			bool changed = value != this.currentValue;
			this.currentValue = value;
			if (changed && notify)
			{
				this.ValueChange?.Invoke(this, value);
			}
		}
	}
}
