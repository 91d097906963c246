using Cyrotor.Framework;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// Finds a persona element (bias or strength definition) from the byte key that a persona
	/// summary stores.
	/// </summary>
	public interface IPersonaDatabaseService : IService
	{
		/// <summary>
		/// Only <see cref="PersonaBiasDefinition"/> and <see cref="PersonaStrengthDefinition"/> are
		/// looked up; any other type, or an unknown key, gives false.
		/// </summary>
		bool TryGet<T>(byte key, out T slotElement) where T : DatatableElementWithByteKey;
	}
}
