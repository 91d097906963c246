// Stand-in for the engine's GUIStyleState.
namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public GUIStyleState()
		{
		}

		internal GUIStyleState(GUIStyleState other)
		{
			if (other != null)
			{
				this.background = other.background;
				this.textColor = other.textColor;
				this.scaledBackgrounds = other.scaledBackgrounds;
			}
		}

		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
		public Texture2D[] scaledBackgrounds { get; set; } = new Texture2D[0];
	}
}
