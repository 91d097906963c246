// Stand-in for the graphics layer's effect manager: while enabled it serves its render context with the effect components under it, and loads them; nothing renders.
using UnityEngine;

namespace Cyrotor.Graphics.Fx
{
	public class FxManager : MonoBehaviour, IFxManager
	{
		public int RenderContext;

		public T GetFxComponent<T>() where T : FxComponent
		{
			return this.GetComponentInChildren<T>();
		}

		private void OnEnable()
		{
			RenderContextAccess.AddInstance<IFxManager>(this.RenderContext, this);
		}

		private void Update()
		{
			foreach (FxComponent fxComponent in this.GetComponentsInChildren<FxComponent>())
			{
				fxComponent.LoadIFN();
			}
		}

		private void OnDisable()
		{
			RenderContextAccess.RemoveInstance<IFxManager>(this.RenderContext, this);
		}
	}
}
