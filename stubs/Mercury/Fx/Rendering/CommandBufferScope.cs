// Stand-in for the effects system's scope that records a named command buffer for a render context.
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.Fx.Rendering
{
	public struct CommandBufferScope : System.IDisposable
	{
		public CommandBufferScope(string name, ScriptableRenderContext context)
		{
			this.Name = name;
			this.Commands = new CommandBuffer();
		}

		public CommandBufferScope(string name, ref ScriptableRenderContext context)
		{
			this.Name = name;
			this.Commands = new CommandBuffer();
		}

		public string Name { get; private set; }

		public CommandBuffer Commands { get; private set; }

		public void Dispose()
		{
		}
	}
}
