/*
 * Window that shows a watermark label. After the base PostLoad, it waits for the runtime service,
 * subscribes to runtime changes and fills the label. PreUnload unsubscribes if the service can
 * still be found. Public builds show the public localization key, other builds list the names of
 * the active runtime modules, and when those cannot be read the label is cleared.
 */
using System.Collections;
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI;

public class WatermarkWindow : UIWindow
{
	public static string PublicWatermarkLocalizationKey = "%PublicBuildWatermark";

	[UnityEngine.SerializeField]
	private UILabel watermark;

	private StringBuilder tmpStringBuilder = new StringBuilder();

	protected override IEnumerator PostLoad()
	{
		yield return base.PostLoad();
		IRuntimeService runtimeService = null;
		// The coroutine waits here until the service is bound, so the handler below is attached
		// only once the service exists.
		yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
		{
			runtimeService = service;
		});
		runtimeService.RuntimeChange += RuntimeService_RuntimeChange;
		RefreshLabel();
	}

	protected override void PreUnload()
	{
		base.PreUnload();
		if (Services.GetService<IRuntimeService>() is IRuntimeService runtimeService)
		{
			runtimeService.RuntimeChange -= RuntimeService_RuntimeChange;
		}
	}

	protected virtual void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs e)
	{
		RefreshLabel();
	}

	protected virtual void RefreshLabel()
	{
		Version version = Application.Version;
		// The label is refreshed on load and again on every runtime change, so the module list
		// follows changes.
		if (version.Accessibility == Accessibility.Public)
		{
			watermark.Text = PublicWatermarkLocalizationKey;
		}
		else if (RuntimeUtils.TryGetActiveRuntimeModules(out var runtimeModules))
		{
			tmpStringBuilder.Clear();
			int count = runtimeModules.Count;
			for (int i = 0; i < count; i++)
			{
				// The module with this fixed name is left out, so only the other modules are
				// listed, each appended through AppendInNewLine with a newline separator.
				if (runtimeModules[i].name != "Project Mercury")
				{
					tmpStringBuilder.AppendInNewLine(runtimeModules[i].name, "\n");
				}
			}
			watermark.Text = tmpStringBuilder.ToString();
		}
		else
		{
			watermark.Text = null;
		}
	}
}
