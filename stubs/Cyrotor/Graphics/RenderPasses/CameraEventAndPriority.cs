// Stand-in for the graphics layer's camera event and priority at which a command buffer is registered; nothing renders.
using UnityEngine.Rendering;

namespace Cyrotor.Graphics.RenderPasses
{
	public struct CameraEventAndPriority
	{
		public CameraEventAndPriority(CameraEvent cameraEvent, float priority)
		{
			this.CameraEvent = cameraEvent;
			this.Priority = priority;
			this.Registered = false;
		}

		public CameraEvent CameraEvent { get; private set; }

		public float Priority { get; private set; }

		public bool Registered { get; private set; }

		public void RegisterCommandBuffer(CameraGraphicService cameraGraphicService, CommandBuffer commandBuffer, object owner)
		{
			this.Registered = cameraGraphicService != null && commandBuffer != null;
		}

		public void UnregisterCommandBufferIFN(CameraGraphicService cameraGraphicService, CommandBuffer commandBuffer)
		{
			this.Registered = false;
		}
	}
}
