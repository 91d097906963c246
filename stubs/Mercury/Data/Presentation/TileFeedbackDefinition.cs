// Stand-in for the game's data TileFeedbackDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class TileFeedbackDefinition : OdinDatatableElement
	{
		[System.Flags]
		public enum OptionsEnum
		{
			None = 0,
			AlternateStartDirection = 1 << 0,
			AlternateStartUp = 1 << 1,
			FadeInOpacity = 1 << 2,
			FadeInColor = 1 << 3,
			FadeInSize = 1 << 4,
			FadeOutOpacity = 1 << 5,
			FadeOutColor = 1 << 6,
			FadeOutSize = 1 << 7,
			OscillateContinuousDirection = 1 << 8,
			OscillateContinuousUp = 1 << 9,
			AlternateEndDirection = 1 << 10,
			AlternateEndUp = 1 << 11,
		}

		public Cyrotor.Graphics.Fx.FxEvolverMaterial Continuous;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial End;
		public float FadeInDuration;
		public float FadeOutDuration;
		public float KeepAliveDuration;
		public bool Loaded;
		public OptionsEnum Options;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial Start;
		public const OptionsEnum FadeInOptions = OptionsEnum.FadeInOpacity | OptionsEnum.FadeInColor | OptionsEnum.FadeInSize;
		public const OptionsEnum FadeOutOptions = OptionsEnum.FadeOutOpacity | OptionsEnum.FadeOutColor | OptionsEnum.FadeOutSize;

		public void LoadIFN(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
		}
	}
}
