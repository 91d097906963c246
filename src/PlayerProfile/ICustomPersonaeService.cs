/*
 * Service contract for custom personae: a champion index and a maximum count, adding a persona
 * with a bool result, and filling a caller's list.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
	public interface ICustomPersonaeService : IService
	{
		int ChampionPersonaIndex { get; }

		int MaximumNumberOfPersonae { get; }

		bool TryAddNewCustomPersona();

		void SetChampionPersona(int personaIndex);

		void FillAvailablePersona(ListOfStruct<PersonaSummary> personae);
	}
}
