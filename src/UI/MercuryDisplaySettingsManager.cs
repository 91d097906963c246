using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Display;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The display settings manager of the game's scene: the framework's display settings, and the game's own, which
	/// it keeps in the registry.
	/// </summary>
	public class MercuryDisplaySettingsManager : DisplaySettingsManager, IMercuryDisplaySettingsService
	{
		/// <summary>
		/// The registry path of the rendering pipeline mode.
		/// </summary>
		public const string HDRPipelineModePath = "Settings/Display/HDRPipelineMode";

		/// <summary>
		/// Gets or sets the rendering pipeline mode: 0 leaves high dynamic range off, 1 turns it on.
		/// </summary>
		public int HDRPipelineMode
		{
			get
			{
				return Cyrotor.Framework.Application.Registry.GetValue<int>(MercuryDisplaySettingsManager.HDRPipelineModePath, 0);
			}

			set
			{
				Cyrotor.Framework.Application.Registry.SetValue(MercuryDisplaySettingsManager.HDRPipelineModePath, value);
			}
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			Services.AddService<IMercuryDisplaySettingsService>(this);
		}
	}
}
