// Stand-in for the game's data TileFeedbackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class TileFeedbackDefinition : OdinDatatableElement
	{
		public enum OptionsEnum
		{
			None = 0,
			AlternateStartDirection = 1,
			AlternateStartUp = 2,
			FadeInOpacity = 3,
			FadeInColor = 4,
			FadeInSize = 5,
			FadeOutOpacity = 6,
			FadeOutColor = 7,
			FadeOutSize = 8,
			OscillateContinuousDirection = 9,
			OscillateContinuousUp = 10,
			AlternateEndDirection = 11,
			AlternateEndUp = 12,
		}

		public Cyrotor.Graphics.Fx.FxEvolverMaterial Continuous;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial End;
		public float FadeInDuration;
		public float FadeOutDuration;
		public float KeepAliveDuration;
		public bool Loaded;
		public dynamic Options;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial Start;
		public static dynamic FadeInOptions;
		public static dynamic FadeOutOptions;

		public void LoadIFN(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
		}
	}
}
