using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The game's own display settings, beside the framework's display settings service.
	/// </summary>
	public interface IMercuryDisplaySettingsService : IService
	{
		/// <summary>
		/// The rendering pipeline mode: 0 leaves high dynamic range off, 1 turns it on.
		/// </summary>
		int HDRPipelineMode { get; set; }
	}
}
