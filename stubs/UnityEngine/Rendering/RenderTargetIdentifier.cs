// Stand-in for the engine's RenderTargetIdentifier.
namespace UnityEngine.Rendering
{
	/// <summary>
	/// Unlike Unity's struct, this one defines no == or != operators and keeps no mip level, cube
	/// face or depth slice.
	/// </summary>
	public struct RenderTargetIdentifier
	{
		private readonly BuiltinRenderTextureType type;
		private readonly int nameID;
		private readonly Texture texture;

		public RenderTargetIdentifier(BuiltinRenderTextureType type)
		{
			this.type = type;
			this.nameID = -1;
			this.texture = null;
		}

		public RenderTargetIdentifier(int nameID)
		{
			this.type = BuiltinRenderTextureType.PropertyName;
			this.nameID = nameID;
			this.texture = null;
		}

		public RenderTargetIdentifier(string name)
			: this(Shader.PropertyToID(name))
		{
		}

		public RenderTargetIdentifier(Texture tex)
		{
			this.type = BuiltinRenderTextureType.RenderTexture;
			this.nameID = -1;
			this.texture = tex;
		}

		public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
		public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
		public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);
		public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);

		public override string ToString()
		{
			return "Type " + this.type + " NameID " + this.nameID;
		}
	}
}
