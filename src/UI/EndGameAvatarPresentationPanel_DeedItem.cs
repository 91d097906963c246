/*
 * A deed entry in the end-game breakdown that builds its tooltip from a competitive deed record
 * and shows itself once bound.
 */
using Cyrotor.UI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class EndGameAvatarPresentationPanel_DeedItem : EndGameAvatarPresentationPanel_AnimatedItem
  {
    private StaticString competitiveDeedDefinitionName;

    public StaticString CompetitiveDeedDefinitionName => this.competitiveDeedDefinitionName;

    public void Bind(ref Mercury.Interop.CompetitiveDeedInfo deedInfo)
    {
      this.competitiveDeedDefinitionName = deedInfo.CompetitiveDeedDefinitionName;
      // Without a UI mapper, only the name is stored and a warning is logged, and the entry's
      // visibility is left unchanged.
      if ((UnityEngine.Object) DataUtils.GetUIMapper<CompetitiveDeedUIMapper>(this.CompetitiveDeedDefinitionName) == (UnityEngine.Object) null)
      {
        Diagnostics.LogWarning(string.Format("[EndGameWindow] Missing CompetitiveDeedUIMapper '{0}'.", (object) this.competitiveDeedDefinitionName));
      }
      else
      {
        // The shared StringBuilder is cleared before each text, and the title is read out before
        // the description reuses it; the description then gets a blank line followed by the
        // localized fame reward.
        GameUtils.CompetitiveDeeds.LocalizeTitle(ref deedInfo, true, GameUtils.StringBuilder.Clear());
        this.tooltipTarget.Title = GameUtils.StringBuilder.ToString();
        GameUtils.CompetitiveDeeds.LocalizeDescription(ref deedInfo, true, GameUtils.StringBuilder.Clear());
        GameUtils.StringBuilder.AppendLine().AppendLine();
        GameUtils.StringBuilder.Append((object) TextUtils.Localize("%FameRewardDescription", deedInfo.FameReward.Format(false), false));
        this.tooltipTarget.Description = GameUtils.StringBuilder.ToString();
        this.tooltipTarget.DebugInfo = deedInfo.CompetitiveDeedDefinitionName.ToString();
        this.UITransform.VisibleSelf = true;
      }
    }

    public void Unbind()
    {
      // Hides the entry and clears the stored deed name.
      this.UITransform.VisibleSelf = false;
      this.competitiveDeedDefinitionName = StaticString.Empty;
    }
  }
}
