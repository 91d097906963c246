// Stand-in for the framework's options manager: builds an option for every definition in the database and keeps their values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Options
{
	public class OptionsManager<T> : Manager, IOptionsProvider<T> where T : OptionDefinition
	{
		private readonly Dictionary<StaticString, Option<T>> options = new Dictionary<StaticString, Option<T>>();

		private readonly List<Option<T>> orderedOptions = new List<Option<T>>();

		private int silentScopes;

		public IEnumerable<Option<T>> AllOptions
		{
			get
			{
				return this.orderedOptions;
			}
		}

		public IOption<T> GetOption(StaticString optionName)
		{
			this.EnsureOptions();
			return optionName != null && this.options.TryGetValue(optionName, out Option<T> option) ? option : null;
		}

		public bool SetOption(StaticString optionName, string value)
		{
			return this.SetOption(optionName, true, value);
		}

		public bool SetOption(StaticString optionName, bool checkVisibility, string value)
		{
			this.EnsureOptions();
			if (optionName == null || !this.options.TryGetValue(optionName, out Option<T> option))
			{
				return false;
			}
			return option.SetValue(value, checkVisibility, this.silentScopes > 0);
		}

		public IDisposable CreateSilentScope()
		{
			return new SilentScope(this);
		}

		public void RefreshAllOptions()
		{
			this.EnsureOptions();
			foreach (Option<T> option in this.orderedOptions)
			{
				option.RefreshVisibilityStates();
			}
		}

		private void BuildOptions()
		{
			this.options.Clear();
			this.orderedOptions.Clear();
			foreach (T definition in Databases.GetDatabase<T>(false).GetValues())
			{
				Option<T> option = this.CreateOption(definition);
				if (option == null)
				{
					continue;
				}
				option.ValueChange += this.Option_ValueChange;
				this.options[definition.Name] = option;
				this.orderedOptions.Add(option);
			}
		}

		protected virtual Option<T> CreateOption(T definition)
		{
			return new Option<T>(definition);
		}

		protected virtual void OnOptionChanged(Option<T> changedOption, bool silent)
		{
		}

		protected override IEnumerator DoBindServices()
		{
			this.RefreshAllOptions();
			yield return base.DoBindServices();
		}

		private void EnsureOptions()
		{
			if (this.orderedOptions.Count == 0)
			{
				this.BuildOptions();
			}
		}

		private void Option_ValueChange(Option<T> option, bool silent)
		{
			this.OnOptionChanged(option, silent || this.silentScopes > 0);
		}

		private sealed class SilentScope : IDisposable
		{
			private OptionsManager<T> manager;

			public SilentScope(OptionsManager<T> manager)
			{
				this.manager = manager;
				this.manager.silentScopes++;
			}

			public void Dispose()
			{
				if (this.manager != null)
				{
					this.manager.silentScopes--;
					this.manager = null;
				}
			}
		}
	}
}
