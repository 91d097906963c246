/*
 * Exposes one read-only minor patronage gauge level for consumers to read.
 */
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IMinorPatronageLevelProvider
	{
		MinorPatronageGaugeLevel MinorPatronageGaugeLevel { get; }
	}
}
