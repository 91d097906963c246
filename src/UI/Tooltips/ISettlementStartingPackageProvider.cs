/*
 * Exposes one read-only settlement starting package definition for consumers.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ISettlementStartingPackageProvider
	{
		SettlementStartingPackageDefinition SettlementStartingPackageDefinition { get; }
	}
}
