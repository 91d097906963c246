// Stand-in for the maker's UI showable base: Show and Hide with their begin and end steps (a show prepares, then waits until the showable is ready for it; an animated show or hide plays its animation between them).
using System;

namespace Cyrotor.UI
{
	public abstract class UIAbstractShowable : UIComponent
	{
		private VisibilityState visibility = VisibilityState.Hidden;

		private bool initialized;

		private bool preShown;

		public event Action<UIAbstractShowable, VisibilityState, VisibilityState> VisibilityChange;

		public enum VisibilityState
		{
			Hidden,
			Showing,
			Shown,
			Hiding,
			Visible,
			Invisible,
			VisibleSelf,
			HiddenSelf,
			VisibleTransition,
			VisibleDone,
			FadingIn,
			FadingOut,
			Show,
			Showed,
			ShowInProgress,
			HideInProgress,
			InAnimation,
			OutAnimation,
			AnimatedIn,
			AnimatedOut,
			VisibleIdle,
			VisibleFull,
			VisibleFromFocus,
			Visibility_Shown,
			WillStartHiding,
			Dismissed,
			Disabled,
			InstantlyVisible,
			ShownIn,
			ShownOut,
		}

		public VisibilityState Visibility
		{
			get
			{
				return this.visibility;
			}
		}

		public bool Shown
		{
			get
			{
				return this.visibility == VisibilityState.Showing || this.visibility == VisibilityState.Shown;
			}
		}

		internal bool IsShowPending
		{
			get
			{
				return this.preShown;
			}
		}

		public bool Hidden
		{
			get
			{
				return !this.Shown;
			}
		}

		protected virtual bool InitialVisibility
		{
			get
			{
				return false;
			}
		}

		public void Show(bool instant = false)
		{
			this.LoadIfNecessary();
			if (this.visibility == VisibilityState.Shown || this.visibility == VisibilityState.Showing)
			{
				return;
			}

			if (!this.preShown)
			{
				this.preShown = true;
				this.OnPreShow();
			}

			if (!this.IsReadyForShowing())
			{
				return;
			}

			this.preShown = false;
			this.ChangeVisibility(VisibilityState.Showing);
			if (this.UITransform != null)
			{
				this.UITransform.VisibleSelf = true;
			}

			this.OnBeginShow(instant);
			if (!instant)
			{
				this.PlayAnimation(true);
			}

			this.ChangeVisibility(VisibilityState.Shown);
			this.OnEndShow(instant);
		}

		public void Hide(bool instant = false)
		{
			this.LoadIfNecessary();
			this.preShown = false;
			if (this.visibility == VisibilityState.Hidden || this.visibility == VisibilityState.Hiding)
			{
				return;
			}

			this.ChangeVisibility(VisibilityState.Hiding);
			this.OnBeginHide(instant);
			if (!instant)
			{
				this.PlayAnimation(false);
			}

			if (this.UITransform != null)
			{
				this.UITransform.VisibleSelf = false;
			}

			this.ChangeVisibility(VisibilityState.Hidden);
			this.OnEndHide(instant);
		}

		protected void RequestShow(bool instant = false)
		{
			this.Show(instant);
		}

		protected void RequestHide(bool instant = false)
		{
			this.Hide(instant);
		}

		public void UpdateVisibility(bool to, bool instant = false)
		{
			if (to)
			{
				this.Show(instant);
			}
			else
			{
				this.Hide(instant);
			}
		}

		protected override void Load()
		{
			base.Load();
			if (!this.initialized)
			{
				this.initialized = true;
				if (this.UITransform != null)
				{
					this.UITransform.VisibleSelf = this.InitialVisibility;
				}

				this.visibility = this.InitialVisibility ? VisibilityState.Shown : VisibilityState.Hidden;
			}
		}

		protected override void Unload()
		{
			base.Unload();
		}

		internal virtual void PlayAnimation(bool show)
		{
		}

		protected virtual bool IsReadyForShowing()
		{
			return true;
		}

		protected virtual void OnPreShow()
		{
		}

		protected virtual void OnBeginShow(bool instant)
		{
		}

		protected virtual void OnEndShow(bool instant)
		{
		}

		protected virtual void OnBeginHide(bool instant)
		{
		}

		protected virtual void OnEndHide(bool instant)
		{
		}

		protected virtual void OnVisibilityChanged(VisibilityState previousVisibility, VisibilityState newVisibility)
		{
		}

		private void ChangeVisibility(VisibilityState newVisibility)
		{
			VisibilityState previousVisibility = this.visibility;
			this.visibility = newVisibility;
			this.OnVisibilityChanged(previousVisibility, newVisibility);
			this.VisibilityChange?.Invoke(this, previousVisibility, newVisibility);
		}
	}
}
