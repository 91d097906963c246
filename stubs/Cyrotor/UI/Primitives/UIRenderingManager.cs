// Stand-in for the maker's UI rendering manager: holds render requests and registered textures, draws nothing.
using System.Collections.Generic;

namespace Cyrotor.UI
{
	public class UIRenderingManager
	{
		private static UIRenderingManager instance;

		private readonly List<UIAbstractRenderRequest> renderRequests = new List<UIAbstractRenderRequest>();

		private readonly Dictionary<object, Cyrotor.Framework.Guid> textures = new Dictionary<object, Cyrotor.Framework.Guid>();

		private readonly List<object> textureSourceGenerators = new List<object>();

		public static UIRenderingManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UIRenderingManager();
				}

				return instance;
			}
		}

		public IReadOnlyList<UIAbstractRenderRequest> RenderRequests
		{
			get
			{
				return this.renderRequests;
			}
		}

		public void RefreshRenderRequest(UIAbstractRenderRequest renderRequest)
		{
			if (renderRequest != null && !this.renderRequests.Contains(renderRequest))
			{
				this.renderRequests.Add(renderRequest);
			}
		}

		public void AddRenderRequest(UIAbstractRenderRequest renderRequest)
		{
			this.RefreshRenderRequest(renderRequest);
		}

		public void RemoveRenderRequest(UIAbstractRenderRequest renderRequest)
		{
			this.renderRequests.Remove(renderRequest);
		}

		public Cyrotor.Framework.Guid RegisterTexture(object texture)
		{
			if (texture == null)
			{
				return Cyrotor.Framework.Guid.Null;
			}

			if (!this.textures.TryGetValue(texture, out Cyrotor.Framework.Guid guid))
			{
				guid = Cyrotor.Framework.Guid.NewGuid();
				this.textures.Add(texture, guid);
			}

			return guid;
		}

		public void UnregisterTexture(object texture)
		{
			if (texture != null)
			{
				this.textures.Remove(texture);
			}
		}

		public void RegisterTextureSourceGenerator(object generator)
		{
			if (generator != null && !this.textureSourceGenerators.Contains(generator))
			{
				this.textureSourceGenerators.Add(generator);
			}
		}

		public void UnregisterTextureSourceGenerator(object generator)
		{
			this.textureSourceGenerators.Remove(generator);
		}
	}
}
