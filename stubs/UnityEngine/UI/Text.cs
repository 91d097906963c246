// Stand-in for the engine's UI Text.
namespace UnityEngine.UI
{
	/// <summary>
	/// Derives straight from MonoBehaviour here; Unity's Text is a MaskableGraphic.
	/// </summary>
	public class Text : MonoBehaviour
	{
		private string textValue = string.Empty;

		public virtual string text
		{
			get => this.textValue;
			set => this.textValue = value ?? string.Empty;
		}

		public Color color { get; set; } = Color.black;
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool raycastTarget { get; set; } = true;
	}
}
