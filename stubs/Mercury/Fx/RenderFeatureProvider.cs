// Stand-in for the effects system's holder of which render features are on; it keeps the states it is given.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Fx
{
	public class RenderFeatureProvider : LoadableBehaviour
	{
		public enum SetRenderFeatureStateOption
		{
			None = 0,
			Immediate = 1,
		}

		private bool[] states = new bool[0];

		public bool Initialized { get; private set; }

		public void SetRenderFeatureCount(int count)
		{
			System.Array.Resize(ref this.states, count);
			this.Initialized = true;
		}

		public void SetRenderFeatureState(int renderFeatureIndex, bool enabled, SetRenderFeatureStateOption option)
		{
			if (renderFeatureIndex >= 0 && renderFeatureIndex < this.states.Length)
			{
				this.states[renderFeatureIndex] = enabled;
			}
		}

		public bool GetRenderFeatureState(int renderFeatureIndex)
		{
			return renderFeatureIndex >= 0 && renderFeatureIndex < this.states.Length && this.states[renderFeatureIndex];
		}

		public float ComputeRenderState(RenderFeatureFlags flags)
		{
			for (int index = 0; index < this.states.Length; index++)
			{
				if (this.states[index] && flags.EnabledByRenderFeature(index))
				{
					return 1f;
				}
			}
			return 0f;
		}

		public float ComputeRenderState(RenderFeatureSelector selector)
		{
			return this.ComputeRenderState(selector.Flags);
		}

		protected virtual void OnEnable()
		{
			RenderContextAccess.AddInstance<RenderFeatureProvider>(0, this);
		}

		protected override void OnDisable()
		{
			RenderContextAccess.RemoveInstance<RenderFeatureProvider>(0, this);
			base.OnDisable();
		}
	}
}
