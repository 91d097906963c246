// Stand-in for the framework's heuristic value used to score choices.
using System;
using System.Globalization;

namespace Cyrotor.AI.Heuristics
{
	/// <summary>
	/// Wraps a float that each operation changes in place and returns itself, so calls can be
	/// chained. The ClampedValue and And kinds clamp to 0..1 after every step. For And, Add
	/// combines as a+b−ab, so 0.5 plus 0.5 gives 0.75. A positive Boost moves toward 1, so 0.4
	/// boosted by 0.5 gives 0.7.
	/// </summary>
	public class HeuristicFloat
	{
		private float value;

		public HeuristicFloat(Type type, float value, bool noDebug = false)
		{
			this.OperationType = type;
			this.NoDebug = noDebug;
			this.value = value;
			this.Normalize();
		}

		public enum Type
		{
			ValueBased,
			ClampedValue,
			And
		}

		public Type OperationType { get; }

		public bool NoDebug { get; }

		public float Value
		{
			get
			{
				return this.value;
			}
		}

		public HeuristicFloat Add(float operand)
		{
			if (this.OperationType == Type.And)
			{
				this.value = this.value + operand - (this.value * operand);
			}
			else
			{
				this.value += operand;
			}
			return this.Normalize();
		}

		public HeuristicFloat Add(HeuristicFloat operand)
		{
			return this.Add(operand != null ? operand.Value : 0f);
		}

		public HeuristicFloat Subtract(float operand)
		{
			this.value -= operand;
			return this.Normalize();
		}

		public HeuristicFloat Subtract(HeuristicFloat operand)
		{
			return this.Subtract(operand != null ? operand.Value : 0f);
		}

		public HeuristicFloat Multiply(float operand)
		{
			this.value *= operand;
			return this.Normalize();
		}

		public HeuristicFloat Multiply(HeuristicFloat operand)
		{
			return this.Multiply(operand != null ? operand.Value : 0f);
		}

		public HeuristicFloat Divide(float operand)
		{
			this.value = operand != 0f ? this.value / operand : 0f;
			return this.Normalize();
		}

		public HeuristicFloat Divide(HeuristicFloat operand)
		{
			return this.Divide(operand != null ? operand.Value : 0f);
		}

		public HeuristicFloat Min(float operand)
		{
			this.value = Math.Min(this.value, operand);
			return this.Normalize();
		}

		public HeuristicFloat Min(HeuristicFloat operand)
		{
			return this.Min(operand != null ? operand.Value : this.value);
		}

		public HeuristicFloat Max(float operand)
		{
			this.value = Math.Max(this.value, operand);
			return this.Normalize();
		}

		public HeuristicFloat Max(HeuristicFloat operand)
		{
			return this.Max(operand != null ? operand.Value : this.value);
		}

		public HeuristicFloat Power(float exponent)
		{
			this.value = (float)Math.Pow(this.value, exponent);
			return this.Normalize();
		}

		public HeuristicFloat Boost(HeuristicFloat amount)
		{
			return this.Boost(amount != null ? amount.Value : 0f);
		}

		public HeuristicFloat Boost(float amount)
		{
			if (amount >= 0f)
			{
				this.value += (1f - this.value) * amount;
			}
			else
			{
				this.value += this.value * amount;
			}
			return this.Normalize();
		}

		public HeuristicFloat Clamp01()
		{
			this.value = Math.Max(0f, Math.Min(1f, this.value));
			return this;
		}

		public override string ToString()
		{
			return this.value.ToString("0.###", CultureInfo.InvariantCulture);
		}

		private HeuristicFloat Normalize()
		{
			if (this.OperationType == Type.ClampedValue || this.OperationType == Type.And)
			{
				this.value = Math.Max(0f, Math.Min(1f, this.value));
			}
			return this;
		}
	}
}
