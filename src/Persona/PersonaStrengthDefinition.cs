using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using UnityEngine;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// A strength that a persona can take, with the simulation effects it grants. Its byte key is
	/// what a persona summary stores; strengths of the same family exclude each other.
	/// </summary>
	public class PersonaStrengthDefinition : DatatableElementWithByteKey
	{
		/// <summary>
		/// Only one strength of a family can be in a persona.
		/// </summary>
		[SerializeField]
		public DatatableElementReference StrengthFamily;

		public int StrengthQuality;

		/// <summary>
		/// The effects that the strength grants in game.
		/// </summary>
		public SimulationEventEffect[] SimulationEventEffects;

		public DownloadableContentPrerequisite DlcPrerequisite;

		public override void Initialize()
		{
			base.Initialize();
			this.StrengthFamily.InitializeStaticStrings();
		}
	}
}
