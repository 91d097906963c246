// Stand-in for the framework's registry: a key-value store filled from the command line and a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Cyrotor.Framework
{
	public class ApplicationRegistry
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public event EventHandler<RegistryValueChangeEventArgs> ValueChange;

		public IEnumerable<string> Keys
		{
			get
			{
				return this.values.Keys;
			}
		}

		public bool HasKey(string key)
		{
			lock (this.values)
			{
				return key != null && this.values.ContainsKey(key);
			}
		}

		public T GetValue<T>(string key, T defaultValue = default(T))
		{
			return this.TryGetValue(key, out T value) ? value : defaultValue;
		}

		public T GetValue<T>(StaticString key, T defaultValue = default(T))
		{
			return this.GetValue<T>(key?.ToString(), defaultValue);
		}

		public bool TryGetValue<T>(string key, out T value)
		{
			string text;
			lock (this.values)
			{
				if (key == null || !this.values.TryGetValue(key, out text))
				{
					value = default(T);
					return false;
				}
			}
			try
			{
				value = (T)ApplicationRegistry.Convert(text, typeof(T));
				return true;
			}
			catch (Exception)
			{
				value = default(T);
				return false;
			}
		}

		public void SetValue<T>(string key, T value)
		{
			if (key == null)
			{
				return;
			}
			string text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
			lock (this.values)
			{
				this.values[key] = text;
			}
			this.ValueChange?.Invoke(this, new RegistryValueChangeEventArgs(key, text));
		}

		public void SetValue<T>(StaticString key, T value)
		{
			this.SetValue<T>(key?.ToString(), value);
		}

		public bool RemoveValue(string key)
		{
			lock (this.values)
			{
				return key != null && this.values.Remove(key);
			}
		}

		public void Clear()
		{
			lock (this.values)
			{
				this.values.Clear();
			}
		}

		public void ImportCommandLine(string[] arguments)
		{
			if (arguments == null)
			{
				return;
			}
			for (int index = 0; index < arguments.Length; index++)
			{
				string argument = arguments[index];
				if (argument != null && argument.StartsWith("+", StringComparison.Ordinal) && argument.Length > 1)
				{
					string key = argument.Substring(1);
					int separator = key.IndexOf('=');
					if (separator > 0)
					{
						this.SetValue(key.Substring(0, separator), key.Substring(separator + 1));
					}
					else if (index + 1 < arguments.Length)
					{
						this.SetValue(key, arguments[++index]);
					}
				}
			}
		}

		public void Load(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return;
			}
			XDocument document = XDocument.Load(path);
			foreach (XElement element in document.Root.Elements("Value"))
			{
				string key = (string)element.Attribute("Key");
				if (!string.IsNullOrEmpty(key))
				{
					lock (this.values)
					{
						this.values[key] = element.Value;
					}
				}
			}
		}

		public void Save(string path)
		{
			var root = new XElement("Registry");
			lock (this.values)
			{
				foreach (KeyValuePair<string, string> pair in this.values)
				{
					root.Add(new XElement("Value", new XAttribute("Key", pair.Key), pair.Value));
				}
			}
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
			new XDocument(root).Save(path);
		}

		private static object Convert(string text, Type type)
		{
			if (type == typeof(string))
			{
				return text;
			}
			if (type == typeof(StaticString))
			{
				return new StaticString(text);
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return string.IsNullOrEmpty(text) ? null : ApplicationRegistry.Convert(text, underlying);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}

	public class RegistryValueChangeEventArgs : EventArgs
	{
		public RegistryValueChangeEventArgs(string key, string value)
		{
			this.Key = key;
			this.Value = value;
		}

		public string Key { get; }

		public string Value { get; }
	}
}
