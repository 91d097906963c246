// Stand-in for the command line parser: fills the attributed properties of an options object from the arguments.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace CommandLine
{
	/// <summary>
	/// Fills an options object from command-line arguments by reflection. ParseArguments first
	/// collects every public or non-public writable property that carries a BaseOptionAttribute and
	/// applies its DefaultValue. It then matches each argument of the form -x, --name or
	/// --name=value to a property, converts the value by type and assigns it, skipping arguments
	/// that do not start with a dash. It returns false on a bad or missing value, on an absent
	/// required option, or on an unknown name when IgnoreUnknownArguments is off. On failure, a set
	/// HelpWriter receives only one fixed line.
	/// </summary>
	public class Parser
	{
		private static readonly Parser DefaultParser = new Parser();

		public Parser()
		{
			this.HelpWriter = null;
			this.CaseSensitive = false;
			this.IgnoreUnknownArguments = true;
		}

		public static Parser Default
		{
			get
			{
				return Parser.DefaultParser;
			}
		}

		public TextWriter HelpWriter { get; set; }

		public bool CaseSensitive { get; set; }

		public bool IgnoreUnknownArguments { get; set; }

		public bool ParseArguments(string[] args, object options)
		{
			if (options == null)
			{
				throw new ArgumentNullException(nameof(options));
			}

			var properties = new List<KeyValuePair<PropertyInfo, BaseOptionAttribute>>();
			foreach (PropertyInfo property in options.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var attribute = property.GetCustomAttribute<BaseOptionAttribute>(true);
				if (attribute != null && property.CanWrite)
				{
					properties.Add(new KeyValuePair<PropertyInfo, BaseOptionAttribute>(property, attribute));
					if (attribute.DefaultValue != null)
					{
						property.SetValue(options, Parser.ConvertValue(attribute.DefaultValue.ToString(), property.PropertyType));
					}
				}
			}

			bool success = true;
			var seen = new HashSet<PropertyInfo>();
			args = args ?? new string[0];
			for (int index = 0; index < args.Length; index++)
			{
				string argument = args[index];
				if (string.IsNullOrEmpty(argument) || argument[0] != '-' || argument == "-" || argument == "--")
				{
					continue;
				}

				string name;
				string inlineValue = null;
				bool isLong = argument.StartsWith("--", StringComparison.Ordinal);
				name = isLong ? argument.Substring(2) : argument.Substring(1);
				int equals = name.IndexOf('=');
				if (equals >= 0)
				{
					inlineValue = name.Substring(equals + 1);
					name = name.Substring(0, equals);
				}

				KeyValuePair<PropertyInfo, BaseOptionAttribute> match = this.Find(properties, name, isLong);
				if (match.Key == null)
				{
					if (!this.IgnoreUnknownArguments)
					{
						success = false;
					}
					continue;
				}

				PropertyInfo property = match.Key;
				seen.Add(property);
				try
				{
					if (match.Value is OptionArrayAttribute)
					{
						var values = new List<string>();
						if (inlineValue != null)
						{
							values.Add(inlineValue);
						}
						while (index + 1 < args.Length && !Parser.IsOptionName(args[index + 1]))
						{
							values.Add(args[++index]);
						}
						Type elementType = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : typeof(string);
						Array array = Array.CreateInstance(elementType, values.Count);
						for (int valueIndex = 0; valueIndex < values.Count; valueIndex++)
						{
							array.SetValue(Parser.ConvertValue(values[valueIndex], elementType), valueIndex);
						}
						property.SetValue(options, array);
					}
					else if (property.PropertyType == typeof(bool))
					{
						property.SetValue(options, inlineValue == null || bool.Parse(inlineValue));
					}
					else
					{
						string value = inlineValue;
						if (value == null)
						{
							if (index + 1 >= args.Length)
							{
								success = false;
								continue;
							}
							value = args[++index];
						}
						property.SetValue(options, Parser.ConvertValue(value, property.PropertyType));
					}
				}
				catch (Exception exception) when (exception is FormatException || exception is ArgumentException || exception is InvalidCastException || exception is OverflowException)
				{
					success = false;
				}
			}

			foreach (KeyValuePair<PropertyInfo, BaseOptionAttribute> pair in properties)
			{
				if (pair.Value.Required && !seen.Contains(pair.Key))
				{
					success = false;
				}
			}

			if (!success && this.HelpWriter != null)
			{
				this.HelpWriter.WriteLine("Invalid command line arguments.");
			}
			return success;
		}

		private static bool IsOptionName(string argument)
		{
			return !string.IsNullOrEmpty(argument) && argument.Length > 1 && argument[0] == '-' && !char.IsDigit(argument[1]);
		}

		private static object ConvertValue(string value, Type type)
		{
			if (type == typeof(string))
			{
				return value;
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return Parser.ConvertValue(value, underlying);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, value, true);
			}
			TypeConverter converter = TypeDescriptor.GetConverter(type);
			if (converter != null && converter.CanConvertFrom(typeof(string)))
			{
				return converter.ConvertFromInvariantString(value);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		private KeyValuePair<PropertyInfo, BaseOptionAttribute> Find(List<KeyValuePair<PropertyInfo, BaseOptionAttribute>> properties, string name, bool isLong)
		{
			StringComparison comparison = this.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			foreach (KeyValuePair<PropertyInfo, BaseOptionAttribute> pair in properties)
			{
				if (isLong)
				{
					if (pair.Value.LongName != null && string.Equals(pair.Value.LongName, name, comparison))
					{
						return pair;
					}
				}
				else if (name.Length == 1 && pair.Value.ShortName.HasValue && pair.Value.ShortName.Value == name[0])
				{
					return pair;
				}
				else if (pair.Value.LongName != null && string.Equals(pair.Value.LongName, name, comparison))
				{
					return pair;
				}
			}
			return default(KeyValuePair<PropertyInfo, BaseOptionAttribute>);
		}
	}
}
