// Stand-in for the game's interop type DistrictEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DistrictEvaluation : Cyrotor.Framework.IDatatableElement
	{
		public Cyrotor.StaticString Name { get; set; }

		public string PlacementTranslationCache;

		public Cyrotor.StaticString ReplacedDistrictDefinitionName;

		public string SpecialEffectsTranslationCache;
	}
}
