// Stand-in for the maker's UI animation controller: starts, reverses and resets its animations at once.
using System;
using System.Collections.Generic;

namespace Cyrotor.UI.Animations
{
	public class UIAnimationController : IUIAnimationController
	{
		private readonly List<IUIAnimationItem> items = new List<IUIAnimationItem>();

		private bool active;

		public event Action<bool> ActiveChanged;

		public bool IsActive
		{
			get
			{
				return this.active;
			}
		}

		public bool IsReversed { get; private set; }

		public bool IsAnyItemInProgress()
		{
			return false;
		}

		public void StartAnimations(bool fromStart = false)
		{
			this.SetActive(true);
			this.SetActive(false);
		}

		public void StopAnimations()
		{
			this.SetActive(false);
		}

		public void ResetAnimations(bool withTimers = true, bool silent = false)
		{
			this.SetActive(false);
		}

		public void ReverseAnimations(bool reversed = true)
		{
			this.IsReversed = reversed;
		}

		public void AddItem(IUIAnimationItem item)
		{
			this.items.Add(item);
		}

		public T FindItem<T>(UIComponent target = null) where T : class, IUIAnimationItem
		{
			for (int index = 0; index < this.items.Count; index++)
			{
				if (this.items[index] is T item && (target == null || item.Target == target))
				{
					return item;
				}
			}

			return null;
		}

		private void SetActive(bool value)
		{
			if (this.active != value)
			{
				this.active = value;
				this.ActiveChanged?.Invoke(value);
			}
		}
	}
}
