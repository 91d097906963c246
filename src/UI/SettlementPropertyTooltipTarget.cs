/*
 * Data holder for settlement property tooltips. The caller assigns the public fields, and each one
 * is exposed read-only through explicit interface implementations, so tooltip code sees exactly
 * the assigned values. Nothing here resets the fields; they keep their values until overwritten.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI;

public class SettlementPropertyTooltipTarget : TitleAndDescription, ISettlementPropertyProvider, ISettlementGUIDProvider
{
	public string PropertyName;

	public string SubPropertyName;

	public string Value;

	public StaticString PublicOrderEffectDefinitionName;

	public SimulationEntityGUID SettlementGUID;

	string ISettlementPropertyProvider.PropertyName => PropertyName;

	string ISettlementPropertyProvider.SubPropertyName => SubPropertyName;

	string ISettlementPropertyProvider.Value => Value;

	StaticString ISettlementPropertyProvider.PublicOrderEffectDefinitionName => PublicOrderEffectDefinitionName;

	SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID => SettlementGUID;
}
