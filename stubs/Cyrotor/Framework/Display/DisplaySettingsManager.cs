// Stand-in for the framework's display settings manager: keeps the settings and hands them to the engine.
using System.Collections;

namespace Cyrotor.Framework.Display
{
	public class DisplaySettingsManager : Manager, IDisplaySettingsService
	{
		public string DisplayMode { get; set; } = "Windowed";

		public string Resolution { get; set; } = "1920x1080";

		public string QualityLevel { get; set; } = string.Empty;

		public int MaxFrameRate { get; set; } = 60;

		public int VSyncCount { get; set; }

		public bool LockCursor { get; set; }

		public void ChangeDisplaySettings()
		{
			UnityEngine.Application.targetFrameRate = this.MaxFrameRate;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IDisplaySettingsService>(this);
			yield return base.DoBindServices();
		}
	}
}
