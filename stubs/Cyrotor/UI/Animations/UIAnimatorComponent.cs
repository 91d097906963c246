// Stand-in for the maker's UI animator: plays instantly to its end and raises its events.
using System;
using System.Collections.Generic;
using Cyrotor.UI.Animations;

namespace Cyrotor.UI.Animations.Scene
{
	public class UIAnimatorComponent : UIComponent
	{
		private readonly List<IUIAnimationItem> items = new List<IUIAnimationItem>();

		[UnityEngine.SerializeField]
		private List<StaticString> events = new List<StaticString>();

		private float ratio;

		private bool inProgress;

		public event Action<UIAnimatorComponent, bool> InProgressChange;

		public event Action<UIAnimatorComponent, StaticString> EventTrigger;

		public event Action<UIAnimatorComponent, float> Tick;

		public bool IsReversed { get; set; }

		public float DurationFactor { get; set; } = 1f;

		public float Duration { get; set; } = 1f;

		public bool InProgress
		{
			get
			{
				return this.inProgress;
			}
		}

		public void Play()
		{
			this.LoadIfNecessary();
			this.SetInProgress(true);
			this.ratio = this.IsReversed ? 0f : 1f;
			this.Tick?.Invoke(this, this.ratio);
			foreach (StaticString eventName in this.events)
			{
				this.EventTrigger?.Invoke(this, eventName);
			}

			this.SetInProgress(false);
		}

		public void Pause()
		{
			this.SetInProgress(false);
		}

		public void ResetToBeginning(bool instant = false)
		{
			this.SetInProgress(false);
			this.ratio = this.IsReversed ? 1f : 0f;
		}

		public void ResetToBeginning(bool withEvents, bool instant = false)
		{
			this.ResetToBeginning(instant);
			if (withEvents)
			{
				this.Tick?.Invoke(this, this.ratio);
			}
		}

		public void ResetToEnd(bool silent = false)
		{
			this.SetInProgress(false);
			this.ratio = this.IsReversed ? 0f : 1f;
		}

		public void ResetAtRatio(float ratio, bool urgent = false)
		{
			this.ratio = ratio < 0f ? 0f : ratio > 1f ? 1f : ratio;
			if (urgent)
			{
				this.SetInProgress(false);
			}
		}

		public float ComputeCurrentRatio()
		{
			return this.ratio;
		}

		public float ComputeDuration()
		{
			return this.Duration * this.DurationFactor;
		}

		public bool IsAtBeginning()
		{
			return this.IsReversed ? this.ratio >= 1f : this.ratio <= 0f;
		}

		public bool IsAtEnd()
		{
			return this.IsReversed ? this.ratio <= 0f : this.ratio >= 1f;
		}

		public void TriggerEvent(StaticString eventName)
		{
			this.EventTrigger?.Invoke(this, eventName);
		}

		public void AddItem(IUIAnimationItem item)
		{
			this.items.Add(item);
		}

		public IUIAnimationItem<T> FindItem<T>(StaticString identifier, IUIAnimationTarget target)
		{
			return this.FindItem<T>(identifier, target as UIComponent);
		}

		public IUIAnimationItem<T> FindItem<T>(StaticString identifier, UIComponent target = null)
		{
			for (int index = 0; index < this.items.Count; index++)
			{
				if (this.items[index] is IUIAnimationItem<T> item && Equals(item.Identifier, identifier) && (target == null || item.Target == target))
				{
					return item;
				}
			}

			UIAnimationItem<T> newItem = new UIAnimationItem<T>(identifier, target);
			this.items.Add(newItem);
			return newItem;
		}

		private void SetInProgress(bool value)
		{
			if (this.inProgress != value)
			{
				this.inProgress = value;
				this.InProgressChange?.Invoke(this, value);
			}
		}
	}
}
