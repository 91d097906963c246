// Stand-in for the audio layer's handles on switches, states and game parameters.
namespace Cyrotor.Wwise.Audio
{
	public class AudioSwitchHandle : AudioHandle
	{
	}

	public class AudioStateHandle : AudioHandle
	{
	}

	public class AudioGameParameterHandle : AudioHandle
	{
	}

	public class AudioBank : AudioHandle
	{
	}
}
