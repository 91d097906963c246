/*
 * Describes which combat-strength stripe an army falls in. Bind finds the army's index in the
 * presentation snapshot, looks for the first stripe limit its combat strength is below, and
 * localizes that stripe's description with the stripe's lower and upper limits. Armies at or above
 * every limit fall back to the top stripe. Unbind clears the text, and Bind succeeds only when the
 * description ends up non-empty.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public class ArmyStripePowerTooltipBrick : TooltipBrick
  {
    [SerializeField]
    private UILabel stripeDescription;

    public override void Unbind()
    {
      this.stripeDescription.Text = string.Empty;
      base.Unbind();
    }

    protected override bool Bind(string message, object target, object context)
    {
      base.Bind(message, target, context);
      if (target is IArmyGUIDProvider armyGuidProvider && armyGuidProvider.ArmyGUID.IsValid)
      {
        int armyIndex;
        if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy((ulong) armyGuidProvider.ArmyGUID, out armyIndex))
        {
          FixedPoint combatStrength = Snapshots.GameSnapshot.PresentationData.ArmyInfo[armyIndex].CombatStrength;
          UIMapper uiMapper = (UIMapper) null;
          int lowerLimit = -1;
          int upperLimit = -1;
          int[] currentArmyStripLimits = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CurrentArmyStripLimits;
          // Example: with limits {0, 100, 250, 500}, strength 180 fails at index 1 and matches at
          // index 2, giving stripe 1 bounded by 100 and 250. Strength below limits[0] still lands
          // in stripe 0.
          for (int limitIndex = 1; limitIndex < currentArmyStripLimits.Length; ++limitIndex)
          {
            if (combatStrength < currentArmyStripLimits[limitIndex])
            {
              int stripeIndex = limitIndex - 1;
              lowerLimit = currentArmyStripLimits[stripeIndex];
              upperLimit = currentArmyStripLimits[limitIndex];
              uiMapper = Utils.GameUtils.MilitaryForce.GetStripePowerUIMapper(stripeIndex);
              break;
            }
          }
          if ((UnityEngine.Object) uiMapper != (UnityEngine.Object) null)
            this.stripeDescription.Text = Utils.TextUtils.Localize(uiMapper.Description, (float) lowerLimit, (float) upperLimit);
          else if (Enum.IsDefined(typeof (StripesPower), (object) (currentArmyStripLimits.Length - 1)))
          {
            // Reached when no limit exceeded the strength or the matched stripe had no mapper, and
            // only if StripesPower defines the top index Length - 1; that stripe is described with
            // the last limit alone.
            upperLimit = currentArmyStripLimits[currentArmyStripLimits.Length - 1];
            uiMapper = Utils.GameUtils.MilitaryForce.GetStripePowerUIMapper(currentArmyStripLimits.Length - 1);
            string description = uiMapper?.Description ?? string.Empty;
            this.stripeDescription.Text = Utils.TextUtils.Localize(description, (float) upperLimit, false);
          }
        }
      }
      return !string.IsNullOrEmpty(this.stripeDescription.Text);
    }
  }
}
