/*
 * Shows a prehistory era star as a picto and a text block: the localized description, a line
 * break, then the fame reward. All the work happens in Bind. Unbind and Refresh do nothing, so the
 * item keeps what Bind showed until it is bound again. When no UI mapper exists for the
 * definition, the item is hidden and its widgets are left untouched.
 */
using System.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class EmpireBannerTooltipBrick_PrehistoryEraStarItem : UIComponent, IEraStarItem
{
	/// <summary>
	/// This builder is static and shared by every instance, so it is cleared before each use.
	/// </summary>
	private static StringBuilder stringBuilder = new StringBuilder();

	[SerializeField]
	private UIImage picto;

	[SerializeField]
	private UILabel description;

	public StaticString EraStarDefinitionName { get; private set; }

	public void Bind(ref EraStarInfo eraStarInfo)
	{
		EraStarDefinitionName = eraStarInfo.EraStarDefinitionName;
		UIMapper uIMapper = Utils.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
		if ((Object)uIMapper == (Object)null)
		{
			base.UITransform.VisibleSelf = false;
			return;
		}
		((UIAbstractImage)picto).Texture = uIMapper.GetImage(DataUtils.ImageSize.Picto);
		stringBuilder.Clear();
		Utils.GameUtils.EraStars.LocalizeDescription(ref eraStarInfo, stringBuilder);
		stringBuilder.AppendLine();
		Utils.GameUtils.EraStars.LocalizeFameReward(ref eraStarInfo, stringBuilder);
		description.Text = stringBuilder.ToString();
		base.UITransform.VisibleSelf = true;
	}

	public void Unbind()
	{
	}

	public void Refresh(ref EraStarInfo eraStarInfo)
	{
	}
}
