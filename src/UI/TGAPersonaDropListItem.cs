/*
 * Fills one persona entry of a drop list from an availability record. The failure flags decide the
 * title suffix, the tooltip and whether the row can be clicked, and the background corners are
 * rounded only at the two ends of the list.
 */
using Cyrotor.Mercury.Persona;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
	public class TGAPersonaDropListItem : UIComponent
	{
		[UnityEngine.SerializeField]
		private UILabel title;

		[UnityEngine.SerializeField]
		private UISquircleImage squircleBackground;

		[UnityEngine.SerializeField]
		private UITooltip tooltip;

		public void Refresh(ref AvailablePersona availablePersona, bool isFirstEntry, bool isLastEntry)
		{
			title.Text = Utils.TextUtils.Localize(Utils.DataUtils.GetTitle(availablePersona.Name));
			if (availablePersona.FailureFlags == PersonaElementAvailableFailureFlag.None)
			{
				UITransform.InteractiveSelf = true;
				tooltip.Message = string.Empty;
			}
			else
			{
				// Connection is checked before Statistics, so a row with both flags is
				// non-interactive and shows the connection message. A row with neither bit keeps
				// its earlier interactivity and tooltip.
				title.Text += " [Locked]";
				if ((availablePersona.FailureFlags & PersonaElementAvailableFailureFlag.Connection) != 0)
				{
					UITransform.InteractiveSelf = false;
					tooltip.Message = "You must connect to your Game2Gether profile first.";
				}
				else if ((availablePersona.FailureFlags & PersonaElementAvailableFailureFlag.Statistics) != 0)
				{
					UITransform.InteractiveSelf = true;
					tooltip.Message = $"Watch this influencer stream Humankind to unlock their Persona!\n\n<b><c=FFFFFF>{Utils.DataUtils.GetDescription(availablePersona.Name)}</c></b>\n\n(click to open in an external browser)";
				}
			}
			// Example: a single-entry list passes both flags as true and gets radius 4 on all four
			// corners, while a middle entry gets 0 on all four.
			squircleBackground.TopLeftRadius = (isFirstEntry ? 4 : 0);
			squircleBackground.TopRightRadius = (isFirstEntry ? 4 : 0);
			squircleBackground.BottomLeftRadius = (isLastEntry ? 4 : 0);
			squircleBackground.BottomRightRadius = (isLastEntry ? 4 : 0);
		}
	}
}
