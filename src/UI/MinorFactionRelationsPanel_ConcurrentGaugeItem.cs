/*
 * Gauge item that adds nothing to its base class.
 */
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI
{
  public class MinorFactionRelationsPanel_ConcurrentGaugeItem : MinorFactionRelationsPanel_AbstractGaugeItem
  {
  }
}
