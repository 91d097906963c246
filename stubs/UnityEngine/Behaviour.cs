// Stand-in for the engine's Behaviour.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get
			{
				return this.enabledValue;
			}
			set
			{
				if (this.enabledValue == value)
				{
					return;
				}
				this.enabledValue = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => this.enabledValue && !this.isDestroyed && this.gameObjectValue != null && this.gameObjectValue.activeInHierarchy;
	}
}
