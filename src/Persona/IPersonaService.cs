/*
 * Service contract for personae addressed by PersonaId: create, destroy, find the AvatarId, and
 * fill, force or validate summaries passed by ref.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;

namespace Cyrotor.Mercury.Persona
{
	public interface IPersonaService : IService
	{
		PersonaId CreatePersona(string name);

		/// <summary>
		/// The id passes by ref, so the caller's variable can be changed.
		/// </summary>
		void DestroyPersona(ref PersonaId id);

		AvatarId GetAvatarFor(PersonaId personaId);

		void ForcePersonaSummaryTo(PersonaId personaId, ref PersonaSummary personaSummary);

		void FillPersonaSummaryFrom(PersonaId personaId, ref PersonaSummary personaSummary);

		void FillPersonaInfoFrom(PersonaId personaId, ref PersonaInfo personaInfo);

		bool IsSummaryValid(ref PersonaSummary personaSummary);
	}
}
