using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using UnityEngine;

namespace Cyrotor.Mercury.Persona
{
	/// <summary>
	/// A bias that a persona can take. Its byte key is what a persona summary stores; biases of the
	/// same family exclude each other.
	/// </summary>
	public class PersonaBiasDefinition : DatatableElementWithByteKey
	{
		/// <summary>
		/// Only one bias of a family can be in a persona.
		/// </summary>
		[SerializeField]
		public DatatableElementReference BiasFamily;

		/// <summary>
		/// The AI bias that this persona bias gives.
		/// </summary>
		public Cyrotor.Mercury.Data.AI.Bias Bias;

		public int BiasQuality;

		/// <summary>
		/// The archetype the persona must have for this bias; none by default.
		/// </summary>
		public PersonaArchetypePrerequisite ArchetypePrerequisite = PersonaArchetypePrerequisite.None;

		public DownloadableContentPrerequisite DlcPrerequisite;

		public override void Initialize()
		{
			base.Initialize();
			this.BiasFamily.InitializeStaticStrings();
		}
	}
}
