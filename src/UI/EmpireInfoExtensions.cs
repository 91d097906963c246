using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The persona strengths of an empire, as the diplomatic screen's AI feedbacks show them.
	/// </summary>
	public static class EmpireInfoExtensions
	{
		extension(EmpireInfo empireInfo)
		{
			/// <summary>
			/// Gets the definitions of the empire's persona strengths. The empire info names no
			/// strength, so there are none to look up and the array is empty.
			/// </summary>
			public PersonaStrengthDefinition[] PersonaStrengthDefinitions
			{
				get => Array.Empty<PersonaStrengthDefinition>();
			}
		}
	}
}
