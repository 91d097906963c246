// Stand-in for the framework's display settings service.
namespace Cyrotor.Framework.Display
{
	public interface IDisplaySettingsService : IService
	{
		string DisplayMode { get; set; }

		string Resolution { get; set; }

		string QualityLevel { get; set; }

		int MaxFrameRate { get; set; }

		int VSyncCount { get; set; }

		bool LockCursor { get; set; }

		void ChangeDisplaySettings();
	}
}
