/*
 * Scrolls a texture on one of the attached Renderer's materials: each LateUpdate adds
 * AnimationRate times the frame time to the offset, which keeps growing but is applied only while
 * the renderer is enabled.
 */
namespace Cyrotor.Mercury
{
	using UnityEngine;

	public class SimpleUVScrolling : MonoBehaviour
	{
		public int MaterialIndex;

		public Vector2 AnimationRate = new Vector2(1f, 0f);

		public string TextureName = "_MainTex";

		private Vector2 offset = Vector2.zero;

		private Renderer rendererComponent;

		protected virtual void Awake()
		{
			rendererComponent = base.GetComponent<Renderer>();
		}

		protected virtual void LateUpdate()
		{
			offset += AnimationRate * Time.deltaTime;
			if (rendererComponent.enabled)
			{
				rendererComponent.materials[MaterialIndex].SetTextureOffset(TextureName, offset);
			}
		}
	}
}
