/*
 * Base for pooled credits rows; Bind parents the row under the scrolling container and fills it
 * from one entry.
 */
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class CreditsScreen_CreditsContentUIComponent<TCreditsContent> : UIComponent where TCreditsContent : CreditsScreen.CreditsContent 
	{
		public abstract void Bind(Transform parent, TCreditsContent creditsContent);
	}
}
