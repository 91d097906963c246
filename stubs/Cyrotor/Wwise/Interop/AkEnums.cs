// Stand-in for the sound engine's callback, curve and action enums.
namespace Cyrotor.Wwise.Interop
{
	/// <summary>
	/// Wwise defines many more callback flags, such as the music sync and MIDI ones, but this stub
	/// declares only this subset.
	/// </summary>
	[System.Flags]
	public enum AkCallbackType
	{
		AK_EndOfEvent = 0x1,
		AK_EndOfDynamicSequenceItem = 0x2,
		AK_Marker = 0x4,
		AK_Duration = 0x8,
		AK_MusicPlayStarted = 0x10000,
	}

	public enum AkCurveInterpolation
	{
		AkCurveInterpolation_Log3 = 0,
		AkCurveInterpolation_Sine = 1,
		AkCurveInterpolation_Log1 = 2,
		AkCurveInterpolation_InvSCurve = 3,
		AkCurveInterpolation_Linear = 4,
		AkCurveInterpolation_SCurve = 5,
		AkCurveInterpolation_Exp1 = 6,
		AkCurveInterpolation_SineRecip = 7,
		AkCurveInterpolation_Exp3 = 8,
		AkCurveInterpolation_Constant = 9,
		Log3 = AkCurveInterpolation_Log3,
		Sine = AkCurveInterpolation_Sine,
		Log1 = AkCurveInterpolation_Log1,
		InvSCurve = AkCurveInterpolation_InvSCurve,
		Linear = AkCurveInterpolation_Linear,
		SCurve = AkCurveInterpolation_SCurve,
		Exp1 = AkCurveInterpolation_Exp1,
		SineRecip = AkCurveInterpolation_SineRecip,
		Exp3 = AkCurveInterpolation_Exp3,
		Constant = AkCurveInterpolation_Constant,
	}

	public enum AkActionOnEventType
	{
		AkActionOnEventType_Stop = 0,
		AkActionOnEventType_Pause = 1,
		AkActionOnEventType_Resume = 2,
		AkActionOnEventType_Break = 3,
		AkActionOnEventType_ReleaseEnvelope = 4,
		Stop = AkActionOnEventType_Stop,
		Pause = AkActionOnEventType_Pause,
		Resume = AkActionOnEventType_Resume,
		Break = AkActionOnEventType_Break,
		ReleaseEnvelope = AkActionOnEventType_ReleaseEnvelope,
	}
}
