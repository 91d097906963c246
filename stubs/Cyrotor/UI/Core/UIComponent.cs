// Stand-in for the maker's UI framework base component.
using UnityEngine;

namespace Cyrotor.UI
{
	[RequireComponent(typeof(UITransform))]
	public class UIComponent : UIBehaviour, Cyrotor.UI.Animations.IUIAnimationTarget
	{
		public UIStamp Stamp;

		private UITransform uiTransform;

		public UIAdditionalTags AdditionalUITags { get; set; }

		public UITransform UITransform
		{
			get
			{
				if (this.uiTransform == null)
				{
					this.uiTransform = this as UITransform ?? this.GetComponent<UITransform>();
				}

				return this.uiTransform;
			}
		}

		public bool VisibleGlobally
		{
			get
			{
				return this.UITransform == null || this.UITransform.VisibleGlobally;
			}
		}

		public bool TransformVisibleGlobally
		{
			get
			{
				return this.VisibleGlobally;
			}
		}

		public bool TransformInteractiveGlobally
		{
			get
			{
				return this.UITransform == null || this.UITransform.InteractiveGlobally;
			}
		}

		public UITransform GetUITransform()
		{
			return this.UITransform;
		}

		public Interactables.UITooltip GetTooltip()
		{
			return this.GetComponent<Interactables.UITooltip>() ?? this.gameObject.AddComponent<Interactables.UITooltip>();
		}

		public T Appendix<T>() where T : Component
		{
			return this.GetComponent<T>();
		}

		internal void NotifyTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			this.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
		}

		internal void NotifyTransformInteractiveGloballyChanged(bool previouslyInteractive, bool currentlyInteractive)
		{
			this.OnTransformInteractiveGloballyChanged(previouslyInteractive, currentlyInteractive);
		}

		internal void NotifyTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
			this.OnTransformPositionOrSizeChanged(positionChanged, sizeChanged);
			if (sizeChanged)
			{
				this.OnTransformLocalRectChanged();
				this.OnTransformGlobalSizeChanged();
			}

			if (positionChanged)
			{
				this.OnTransformGlobalPositionChanged();
			}
		}

		private protected override void OnLoadedChanged(bool loaded)
		{
			this.Stamp.IsLoaded = loaded && !StaticString.IsNullOrEmpty(this.Stamp.Key);
		}

		protected virtual void OnValidate()
		{
		}

		protected virtual void OnTransformGlobalPositionChanged()
		{
		}

		protected virtual void OnTransformGlobalSizeChanged()
		{
		}

		protected virtual void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
		}

		protected virtual void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
		}

		protected virtual void OnTransformLocalRectChanged()
		{
		}

		protected virtual void OnTransformInteractiveGloballyChanged(bool previouslyInteractive, bool currentlyInteractive)
		{
		}

		protected virtual void OnTransformLayerIdentifierGloballyChanged(int previousLayerIdentifier, int currentLayerIdentifier)
		{
		}

		protected virtual void OnTransformGroupIndexGloballyChanged(int previousGroupIndex, int currentGroupIndex)
		{
		}

		protected virtual void OnReactivityChanged(ref Cyrotor.UI.Interactables.UIReactivityState reactivityState, bool instant)
		{
		}

		void Cyrotor.UI.Animations.IUIAnimationTarget.CreateAnimationItems(Cyrotor.UI.Animations.IUIAnimationItemsCollection animationItemsCollection)
		{
		}
	}
}
