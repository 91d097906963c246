// Stand-in for the game's interop type RequestAllTechnologies.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestAllTechnologies : Request
	{
		public Cyrotor.Mercury.Interop.TechnologyInfo[] AllTechnologies;

		public Cyrotor.Mercury.Interop.TechnologicalEraInfo[] AllTechnologyEras;

		public int EmpireIndex;
	}
}
