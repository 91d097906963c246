// Stand-in for the graphics layer's per-camera service; nothing renders, pre-cull callbacks are held and raised only when a caller asks.
using System.Collections.Generic;
using Cyrotor.Graphics.Tools;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cyrotor.Graphics
{
	[RequireComponent(typeof(UnityEngine.Camera))]
	public class CameraGraphicService : LoadableBehaviour
	{
		[SerializeField]
		[Cyrotor.Graphics.RenderContext.RenderContext]
		private int renderContext;

		[SerializeField]
		private bool autoRegisterCommandBuffersToCamera = true;

		private readonly EventContainer<UnityEngine.Camera> preCullEvents = new EventContainer<UnityEngine.Camera>();

		public UnityEngine.Camera Camera
		{
			get
			{
				return this.GetComponent<UnityEngine.Camera>();
			}
		}

		public bool AutoRegisterCommandBuffersToCamera
		{
			get
			{
				return this.autoRegisterCommandBuffersToCamera;
			}
			set
			{
				this.autoRegisterCommandBuffersToCamera = value;
			}
		}

		public void RegisterPreCullEvent(EventContainer<UnityEngine.Camera>.EventDelegate callback, float priority, Object owner)
		{
			this.preCullEvents.Register(callback, priority, owner);
		}

		public void UnregisterPreCullEvent(EventContainer<UnityEngine.Camera>.EventDelegate callback, Object owner)
		{
			this.preCullEvents.Unregister(callback, owner);
		}

		public void RaisePreCull()
		{
			this.preCullEvents.Invoke(this.Camera);
		}

		public void GetCommandBuffers(RenderPass renderPass, List<CommandBuffer> commandBuffers)
		{
		}

		protected virtual void OnEnable()
		{
			RenderContextAccess.AddInstance<CameraGraphicService>(this.renderContext, this);
		}

		protected override void OnDisable()
		{
			RenderContextAccess.RemoveInstance<CameraGraphicService>(this.renderContext, this);
			base.OnDisable();
		}
	}
}
