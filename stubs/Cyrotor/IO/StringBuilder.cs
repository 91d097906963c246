// Stand-in for the framework's allocation-free string builder.
using System.Globalization;

namespace Cyrotor.IO
{
	public class StringBuilder
	{
		private readonly System.Text.StringBuilder builder;

		public StringBuilder() : this(16)
		{
		}

		public StringBuilder(int capacity)
		{
			this.builder = new System.Text.StringBuilder(capacity);
		}

		private StringBuilder(System.Text.StringBuilder builder)
		{
			this.builder = builder;
		}

		public int Length
		{
			get
			{
				return this.builder.Length;
			}
			set
			{
				this.builder.Length = value;
			}
		}

		public char this[int index]
		{
			get
			{
				return this.builder[index];
			}
			set
			{
				this.builder[index] = value;
			}
		}

		public static implicit operator System.Text.StringBuilder(StringBuilder value)
		{
			return value?.builder;
		}

		public static implicit operator StringBuilder(System.Text.StringBuilder value)
		{
			return value == null ? null : new StringBuilder(value);
		}

		public StringBuilder AppendString(string value)
		{
			this.builder.Append(value);
			return this;
		}

		public StringBuilder AppendChar(char value)
		{
			this.builder.Append(value);
			return this;
		}

		public StringBuilder AppendInt(int value)
		{
			this.builder.Append(value.ToString(CultureInfo.InvariantCulture));
			return this;
		}

		public StringBuilder AppendLong(long value)
		{
			this.builder.Append(value.ToString(CultureInfo.InvariantCulture));
			return this;
		}

		public StringBuilder AppendFloat(float value)
		{
			this.builder.Append(value.ToString(CultureInfo.InvariantCulture));
			return this;
		}

		public StringBuilder Append(string value)
		{
			this.builder.Append(value);
			return this;
		}

		public StringBuilder Append(char value)
		{
			this.builder.Append(value);
			return this;
		}

		public StringBuilder Append(object value)
		{
			this.builder.Append(value);
			return this;
		}

		public StringBuilder AppendLine()
		{
			this.builder.Append('\n');
			return this;
		}

		public StringBuilder AppendLine(string value)
		{
			this.builder.Append(value).Append('\n');
			return this;
		}

		public StringBuilder AppendInNewLine(string value, string newLine = "\n")
		{
			if (this.builder.Length > 0)
			{
				this.builder.Append(newLine);
			}
			this.builder.Append(value);
			return this;
		}

		public StringBuilder Clear()
		{
			this.builder.Clear();
			return this;
		}

		public override string ToString()
		{
			return this.builder.ToString();
		}
	}
}
