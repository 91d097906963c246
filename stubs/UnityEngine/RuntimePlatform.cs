// Stand-in for the engine's RuntimePlatform.
namespace UnityEngine
{
	/// <summary>
	/// Has fewer members than Unity's enum.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32,
		Stadia = 34,
		GameCoreXboxSeries = 36,
		GameCoreXboxOne = 37,
		PS5 = 38
	}
}
