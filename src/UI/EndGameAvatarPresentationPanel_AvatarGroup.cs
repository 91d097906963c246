/*
 * Shows the current empire's avatar: its portrait, name and emblem images, the costume for the
 * era's faction and an animated fame counter. Bind works in two tiers: a faction change updates
 * the costume and restarts the portrait effect, and an empire change also rebinds the portrait,
 * name and icons and resets fame to zero. The presentation panel reads CurrentFame and sends new
 * totals through RefreshFame during the fame breakdown.
 */
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Bindings;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class EndGameAvatarPresentationPanel_AvatarGroup : UIComponent
  {
    [UnityEngine.SerializeField]
    private AvatarPortraitPanel avatarPortraitPanel;
    [UnityEngine.SerializeField]
    private UILabel playerName;
    [UnityEngine.SerializeField]
    private UIAbstractImage pictoBackground;
    [UnityEngine.SerializeField]
    private UIImage[] picto;
    [UnityEngine.HeaderAttribute("Fame")]
    [UnityEngine.SerializeField]
    private UIShowable fameShowableGroup;
    [UnityEngine.SerializeField]
    private UILabelWithValueAnimator fameValue;
    [UnityEngine.SerializeField]
    private UIFxRenderer portraitFx;
    private bool isPortraitFxPlaying;
    private StaticString factionName = StaticString.Empty;
    private int empireIndex = -1;

    /// <summary>
    /// Returns the animator's target rather than the value partway through an animation, so added
    /// amounts stack on the final value.
    /// </summary>
    public FixedPoint CurrentFame => this.fameValue.CurrentTarget;

    public void Bind(
      Mercury.Interop.EndGameSnapshot.Data endGameData,
      ref Mercury.Interop.CivilizationInfo civilizationInfo,
      int empireIndex,
      int eraIndex)
    {
      StaticString eraFactionName = civilizationInfo.EraSummariesByEraIndex[eraIndex].FactionDefinitionName;
      // Returns early when neither the faction nor the empire has changed.
      if (!(this.factionName != eraFactionName) && empireIndex == this.empireIndex)
        return;
      this.factionName = eraFactionName;
      FactionDefinition element;
      // The costume override is set only when the faction is found in the database.
      if (Cyrotor.Framework.Databases.GetDatabase<FactionDefinition>(false).TryGetValue(this.factionName, out element))
        Presentation.Presentation.PresentationAvatarController.SetCostumeAffinityOverride(empireIndex, element.AvatarCostumeVisualAffinity.ElementName);
      FXUtils.StartFX(this.portraitFx, ref this.isPortraitFxPlaying);
      if (empireIndex == this.empireIndex)
        return;
      this.empireIndex = empireIndex;
      if (this.avatarPortraitPanel.EmpireIndex >= 0)
        this.avatarPortraitPanel.Unbind();
      this.avatarPortraitPanel.Bind(empireIndex);
      Presentation.Presentation.PresentationAvatarController.ForceDefaultAttitude(empireIndex);
      this.playerName.Text = GameUtils.GetMajorEmpireAvatarName(empireIndex, EmpireColor.Primary);
      GameUtils.FillEmpireGradient(empireIndex, this.pictoBackground.Gradient, false);
      UITexture empireIcon = GameUtils.GetEmpireIcon(empireIndex, ArmyFlags.None, false);
      int length = this.picto.Length;
      for (int index = 0; index < length; ++index)
        this.picto[index].Texture = empireIcon;
      // A new empire starts its counter at zero instantly.
      this.RefreshFame(FixedPoint.Zero, true);
    }

    public void Unbind()
    {
      this.empireIndex = -1;
      this.avatarPortraitPanel.Unbind();
      FXUtils.StopFX(this.portraitFx, ref this.isPortraitFxPlaying);
    }

    public void SpecificUpdate() => this.fameValue.SpecificUpdate();

    public void RefreshFame(FixedPoint newValue, bool instant = false)
    {
      // The fame group is visible only above zero; a decrease always applies instantly, while an
      // increase animates unless instant is set.
      this.fameShowableGroup.UpdateVisibility(newValue > 0, instant);
      this.fameValue.RefreshValue(newValue, true, instant || newValue < this.fameValue.CurrentValue);
    }
  }
}
