/*
 * Owns a pool of Formation3D objects built from the factory settings prefab, with 50 passed to the
 * pool constructor and this transform as the parent, and publishes itself on Presentation once
 * started. On shutdown it clears that global reference before releasing the pool.
 */
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain.Fx;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationGameObjectPoolController : PresentationController
	{
		public override IEnumerator DoStart()
		{
			this.OnPresentationControllerStarting();
			
			PresentationEntityFactoryControllerSettings settings = PresentationEntityFactoryControllerSettings.Instance;
			this.Formation3DPool = new GameObjectPool<Formation3D>(settings.Formation3DPrefab, 50, base.transform, null);
			
			Presentation.PresentationGameObjectPoolController = this;
			this.OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			Presentation.PresentationGameObjectPoolController = null;
			this.OnPresentationControllerShutdown();
			this.Formation3DPool.Release();
			yield break;
		}

		public GameObjectPool<Formation3D> Formation3DPool;
	}
}
