// Stand-in for the sound engine's entry points; there is no audio device here.
namespace Cyrotor.Wwise.Interop
{
	public static class AkSoundEngine
	{
		public static int RenderAudio()
		{
			return 1;
		}
	}
}
