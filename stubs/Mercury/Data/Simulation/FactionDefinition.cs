// Stand-in for the game's data FactionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
		public Cyrotor.Framework.DatatableElementReference AvatarCostumeVisualAffinity;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DLCPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.ExtensionDistrictDefinition EmblematicExtensionDefinition;
		public Cyrotor.Mercury.Data.Simulation.UnitDefinition EmblematicUnitDefinition;
		public Cyrotor.Mercury.Data.Simulation.EraDefinition EraDefinition;
		public int EraIndex;
		public Cyrotor.Framework.DatatableElementReference EraReference;
		public Cyrotor.Framework.DatatableElementReference FactionAffinityReference;
		public FactionTypes FactionType;
		public Cyrotor.Mercury.Data.Simulation.GameplayOrientation GameplayOrientation;
		public Cyrotor.Framework.DatatableElementReference[] HairColorReferences;
		public FactionPawnDoubleColor[] HairColors;
		public bool IsExclusive;
		public bool IsHidden;
		public bool IsUpgradable;
		public Cyrotor.Framework.DatatableElementReference[] LegacyTraitReferences;
		public Cyrotor.Mercury.Data.Simulation.FactionTrait[] LegacyTraits;
		public string[] LocalizedArmyNames;
		public string[] LocalizedSettlementNames;
		public string[] LocalizedSquadronNames;
		public Cyrotor.StaticString MinorFactionMilitiaReference;
		public Cyrotor.StaticString MinorFactionNavalTransportReference;
		public Cyrotor.StaticString MinorFactionSiegeWeaponReferences;
		public Cyrotor.Framework.DatatableElementReference[] SkinColorReferences;
		public FactionPawnColor[] SkinColors;
		public Cyrotor.Framework.DatatableElementReference[] TraitReferences;
		public Cyrotor.Mercury.Data.Simulation.UnitVisualAffinity[] UnitVisualAffinities = new Cyrotor.Mercury.Data.Simulation.UnitVisualAffinity[0];
		public static Cyrotor.StaticString NoBuildingVisualAffinity;

		public Cyrotor.StaticString GetBuildingVisualAffinityFor(int arg0)
		{
			return default;
		}
	}
}
