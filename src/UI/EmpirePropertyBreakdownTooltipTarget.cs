/*
 * Tooltip target that carries an empire GUID and a property name for a property breakdown tooltip,
 * exposed through the two provider interfaces. Clear resets both to Zero and empty on top of the
 * base reset, so no earlier values reach the next use.
 */
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI;

public class EmpirePropertyBreakdownTooltipTarget : TitleAndDescription, IEmpireGUIDProvider, IPropertyNameProvider
{
	public SimulationEntityGUID EmpireGUID = SimulationEntityGUID.Zero;

	public string PropertyName = string.Empty;

	SimulationEntityGUID IEmpireGUIDProvider.EmpireGUID => EmpireGUID;

	string IPropertyNameProvider.PropertyName => PropertyName;

	public override void Clear()
	{
		base.Clear();
		EmpireGUID = SimulationEntityGUID.Zero;
		PropertyName = string.Empty;
	}
}
