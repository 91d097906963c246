/*
 * An obsolete, empty subclass that behaves exactly as SimulationEventEffectsTooltipBrick.
 */
using System;

namespace Cyrotor.Mercury.UI.Tooltips
{
  [Obsolete]
  public class CivicChoiceEffectTooltipBrick : SimulationEventEffectsTooltipBrick
  {
  }
}
