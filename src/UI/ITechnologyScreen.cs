/*
 * Contract for the technology screen: era navigation by step or by index, moving to a technology
 * by name now or on the next show, and filter changes by unlock category.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
	public interface ITechnologyScreen
	{
		int CurrentEraIndex { get; }

		void MoveToNextEra();

		void MoveToPreviousEra();

		void MoveToEra(int index);

		void MoveToTechnology(StaticString technologyDefinitionName);

		void SetNextTechnologyToMoveOnShow(StaticString technologyDefinitionName);

		void OnFiltersChanged(UnlockCategory newFilter);
	}
}
