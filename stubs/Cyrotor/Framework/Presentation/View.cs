// Stand-in for the framework's presentation view component.
using System.Collections;
using UnityEngine;

namespace Cyrotor.Framework.Presentation
{
	public abstract class View : Behaviour, IView
	{
		[SerializeField]
		private string viewName;

		public string Name
		{
			get
			{
				if (!string.IsNullOrEmpty(this.viewName))
				{
					return this.viewName;
				}
				string name = this.GetType().Name;
				return name.EndsWith("View") && name.Length > 4 ? name.Substring(0, name.Length - 4) : name;
			}
		}

		public bool IsActive { get; private set; }

		public bool IsFocused { get; private set; }

		public virtual IEnumerator DoActivate(bool active, params object[] parameters)
		{
			this.IsActive = active;
			yield break;
		}

		public virtual IEnumerator DoFocus(bool focus)
		{
			this.IsFocused = focus;
			yield break;
		}

		public virtual bool TryCancel(IView other)
		{
			return false;
		}
	}
}
