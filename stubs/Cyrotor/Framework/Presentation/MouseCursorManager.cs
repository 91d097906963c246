// Stand-in for the framework's mouse cursor manager: keeps the cursor keys; the cursor itself is not drawn.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Framework.Presentation
{
	public class MouseCursorManager : Manager, IMouseCursorService
	{
		private readonly HashSet<StaticString> keys = new HashSet<StaticString>();

		public Texture2D CursorTexture { get; private set; }

		public Vector2 CursorHotspot { get; private set; }

		public void AddKey(StaticString key)
		{
			if (key != null)
			{
				this.keys.Add(key);
			}
		}

		public void RemoveKey(StaticString key)
		{
			if (key != null)
			{
				this.keys.Remove(key);
			}
		}

		public bool HasKey(StaticString key)
		{
			return key != null && this.keys.Contains(key);
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IMouseCursorService>(this);
			yield return base.DoBindServices();
		}

		protected virtual void Update()
		{
		}

		protected virtual void SetCursor(Texture2D texture, Vector2 hotspot)
		{
			this.CursorTexture = texture;
			this.CursorHotspot = hotspot;
		}
	}
}
