// Stand-in for the terrain renderer's lines drawn through steps, over the world's hexagons once they are loaded; nothing is drawn, lines and steps are held.
using UnityEngine;

namespace Cyrotor.Mercury.Terrain
{
	public class WorldSpaceLinesWithSteps
	{
		public struct Line
		{
			public int StyleIndex;
			public Color Color;
			public Color GlowColor;
			public bool IsVisible;
			public bool WasVisible;

			public Line(int styleIndex, Color color, Color glowColor, bool isVisible, bool wasVisible)
			{
				this.StyleIndex = styleIndex;
				this.Color = color;
				this.GlowColor = glowColor;
				this.IsVisible = isVisible;
				this.WasVisible = wasVisible;
			}
		}

		public struct Step
		{
			public Vector3 Position;
			public Vector3 Tangent;
			public int LineIndex;
			public float WidthFactor;
			public bool ApplySecondStyle;
			public uint SecondStyleIndex;

			public Step(Vector3 position, Vector3 tangent, int lineIndex, float widthFactor, bool applySecondStyle, uint secondStyleIndex)
			{
				this.Position = position;
				this.Tangent = tangent;
				this.LineIndex = lineIndex;
				this.WidthFactor = widthFactor;
				this.ApplySecondStyle = applySecondStyle;
				this.SecondStyleIndex = secondStyleIndex;
			}
		}

		public Line[] Lines;
		public int LinesCount;
		public Step[] Steps;
		public int StepsCount;
		public float Curve;
		public int CurveSubdivision;
		public float ShowAnimationDuration;
		public float HideAnimationDuration;

		public WorldSpaceLineRenderer.Style[] Styles { get; private set; }

		public bool Loaded { get; private set; }

		public int ApplyCount { get; private set; }

		public bool DependenciesResolved()
		{
			return Cyrotor.Graphics.RenderContextAccess.GetInstance<ConstHexBufferProvider>(0) != null;
		}

		public void Load(WorldSpaceLineRenderer.Style[] styles, float showAnimationDuration, float hideAnimationDuration)
		{
			this.Styles = styles;
			this.ShowAnimationDuration = showAnimationDuration;
			this.HideAnimationDuration = hideAnimationDuration;
			this.Loaded = true;
		}

		public void Unload()
		{
			this.Loaded = false;
		}

		public void UpdateStyles(WorldSpaceLineRenderer.Style[] styles)
		{
			this.Styles = styles;
		}

		public int AddLine(ref Line line)
		{
			if (this.Lines == null)
			{
				this.Lines = new Line[4];
			}
			if (this.LinesCount >= this.Lines.Length)
			{
				System.Array.Resize(ref this.Lines, this.Lines.Length * 2);
			}
			this.Lines[this.LinesCount] = line;
			return this.LinesCount++;
		}

		public void AddStep(ref Step step)
		{
			if (this.Steps == null)
			{
				this.Steps = new Step[8];
			}
			if (this.StepsCount >= this.Steps.Length)
			{
				System.Array.Resize(ref this.Steps, this.Steps.Length * 2);
			}
			this.Steps[this.StepsCount++] = step;
		}

		public void SetLineVisibility(int lineIndex, bool isVisible)
		{
			if (this.Lines != null && lineIndex >= 0 && lineIndex < this.Lines.Length)
			{
				this.Lines[lineIndex].WasVisible = this.Lines[lineIndex].IsVisible;
				this.Lines[lineIndex].IsVisible = isVisible;
			}
		}

		public void Clear()
		{
			this.LinesCount = 0;
			this.StepsCount = 0;
		}

		public void Apply()
		{
			this.ApplyCount++;
		}
	}
}
