/*
 * Contract for looking up mandatories by id or by generic type, checking and counting the active
 * ones, and activating one by its runtime type.
 */
using System.Collections.ObjectModel;

namespace Cyrotor.Mercury.UI
{
	public interface IMandatoriesController
	{
		ReadOnlyCollection<Mandatory> AllMandatories { get; }

		Mandatory FindMandatory(int id);

		TMandatory FindMandatory<TMandatory>() where TMandatory : Mandatory;

		bool AnyActiveMandatory();

		int ComputeNumberOfActiveMandatories();

		void Activate(System.Type mandatoryType);
	}
}
