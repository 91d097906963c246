// Stand-in for the framework's option: the current state of an option definition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Framework.Options
{
	public class Option<T> : IOption<T> where T : OptionDefinition
	{
		public const int NullIndex = -1;

		private int currentIndex = Option<T>.NullIndex;

		public Option(T definition)
		{
			this.OptionDefinition = definition ?? throw new ArgumentNullException(nameof(definition));
			this.PresetFallbackIndex = definition.HasPreset ? this.FindStateIndex(definition.Default) : Option<T>.NullIndex;
			if (!this.SetValue(definition.Default, false, true) && !this.CanBeNull && this.StatesCount > 0)
			{
				this.currentIndex = 0;
			}
		}

		public event Action<Option<T>, bool> ValueChange;

		public T OptionDefinition { get; }

		public virtual bool CanBeNull
		{
			get
			{
				return this.StatesCount == 0;
			}
		}

		public int StatesCount
		{
			get
			{
				return this.OptionDefinition.States != null ? this.OptionDefinition.States.Length : 0;
			}
		}

		public int CurrentIndex
		{
			get
			{
				return this.currentIndex;
			}
		}

		public int CurrentStateIndex
		{
			get
			{
				return this.currentIndex;
			}
		}

		public bool IsNull
		{
			get
			{
				return this.currentIndex == Option<T>.NullIndex;
			}
		}

		public OptionState CurrentState
		{
			get
			{
				return this.GetState(this.currentIndex);
			}
		}

		public virtual string CurrentValue
		{
			get
			{
				return this.CurrentState?.Value;
			}
		}

		public int PresetFallbackIndex { get; protected set; }

		public OptionState PresetFallbackState
		{
			get
			{
				return this.GetState(this.PresetFallbackIndex);
			}
		}

		public OptionState GetState(int index)
		{
			if (index < 0 || index >= this.StatesCount)
			{
				return OptionState.Null;
			}
			return this.OptionDefinition.States[index];
		}

		public int FindStateIndex(string value)
		{
			for (int index = 0; index < this.StatesCount; index++)
			{
				if (this.OptionDefinition.States[index] != null && this.OptionDefinition.States[index].Value == value)
				{
					return index;
				}
			}
			return Option<T>.NullIndex;
		}

		public virtual OptionVisibilityState GetOptionVisibility()
		{
			return OptionVisibilityState.Visible;
		}

		public virtual OptionVisibilityState GetStateVisibility(int index)
		{
			return OptionVisibilityState.Visible;
		}

		public virtual void RefreshVisibilityStates()
		{
		}

		public virtual IEnumerable<Option<T>> GetImpactedOptions()
		{
			yield break;
		}

		public void GetImpactedOptions(List<Option<T>> impactedOptions)
		{
			impactedOptions.AddRange(this.GetImpactedOptions());
		}

		public virtual bool SetValue(string value, bool checkVisibility, bool silent)
		{
			if (value == null)
			{
				return this.CanBeNull && this.SetValue(Option<T>.NullIndex, checkVisibility, silent);
			}
			int index = this.FindStateIndex(value);
			if (index == Option<T>.NullIndex)
			{
				return false;
			}
			return this.SetValue(index, checkVisibility, silent);
		}

		public virtual bool SetValue(int index, bool checkVisibility, bool silent)
		{
			if (index == Option<T>.NullIndex ? !this.CanBeNull && this.StatesCount > 0 : index < 0 || index >= this.StatesCount)
			{
				return false;
			}
			if (checkVisibility && index != Option<T>.NullIndex && (this.GetStateVisibility(index) & (OptionVisibilityState.Hidden | OptionVisibilityState.Disabled)) != 0)
			{
				return false;
			}
			if (this.currentIndex == index)
			{
				return true;
			}
			this.currentIndex = index;
			this.OnOptionChanged(silent);
			return true;
		}

		protected void OnOptionChanged(bool silent)
		{
			this.ValueChange?.Invoke(this, silent);
		}

		public override string ToString()
		{
			return this.OptionDefinition.Name + "=" + this.CurrentValue;
		}
	}
}
