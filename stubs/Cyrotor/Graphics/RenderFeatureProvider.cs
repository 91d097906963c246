// Stand-in for the graphics layer's holder of which render features are on.
namespace Cyrotor.Graphics
{
	public class RenderFeatureProvider : LoadableBehaviour
	{
		public enum SetRenderFeatureStateOption
		{
			None = 0,
			Immediate = 1,
		}

		private bool[] states = new bool[0];

		public bool Initialized
		{
			get
			{
				return this.Loaded;
			}
		}

		public int RenderFeatureCount
		{
			get
			{
				return this.states.Length;
			}
		}

		public void SetRenderFeatureCount(int count)
		{
			System.Array.Resize(ref this.states, System.Math.Max(0, count));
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

		public float ComputeRenderState(RenderFeatureSelector selector)
		{
			for (int index = 0; index < this.states.Length; index++)
			{
				if (this.states[index] && selector.RenderFeatureFlags.EnabledByRenderFeature(index))
				{
					return selector.EnabledValue;
				}
			}
			return selector.DisabledValue;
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
