/*
 * Identifies a simulation entity by GUID and lists its status category names as a struct list of
 * static strings.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IStatusEntityProvider
	{
		SimulationEntityGUID SimulationEntityGUID { get; }

		ListOfStruct<StaticString> StatusCategoriesNames { get; }
	}
}
