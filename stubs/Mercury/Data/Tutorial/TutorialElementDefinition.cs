// Stand-in for the game's data TutorialElementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialElementDefinition : DatatableElement
	{
		public Cyrotor.Mercury.Data.Tutorial.LevelDependentPrerequisites AdvancedPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.AffinityPrerequisites AffinityPrerequisites;
		public dynamic ArmyActionPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ArmyCompositionPrerequisite[] ArmyCompositionPrerequisites;
		public dynamic ArmyPropertyPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.BattlePanelPrerequisite BattlePanelPrerequisite;
		public dynamic BattlePropertyPrerequisites;
		public Cyrotor.Mercury.Data.Tutorial.LevelDependentPrerequisites BeginnerPrerequisites;
		public uint Category;
		public bool CompleteOnTutorialClosed;
		public dynamic CompletionActions;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ConstructiblePrerequisite ConstructiblePrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.CuriosityPrerequisite CuriosityPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DepositPrerequisite DepositPrerequisite;
		public string DescriptionLocalization;
		public Cyrotor.Mercury.Data.Tutorial.TutorialBinding[] DescriptionLocalizationBindings;
		public dynamic DiplomacyPropertyPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DistrictPlacementPrerequisite DistrictPlacementPrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.TutorialDomain Domain;
		public dynamic EmpirePropertyPrerequisites;
		public dynamic EntityStatusPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.EraPrerequisite EraPrerequisite;
		public bool ForceTutorialBoxOverlay;
		public string InstructionLocalization;
		public Cyrotor.Mercury.Data.Tutorial.TutorialBinding[] InstructionLocalizationBindings;
		public bool IsReminder;
		public Cyrotor.Mercury.Data.Tutorial.TutorialLevel Level;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.MinorFactionPrerequisite MinorFactionPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.NotificationPrerequisite NotificationPrerequisite;
		public dynamic PathCuriosityPrerequisites;
		public dynamic ReligionPropertyPrerequisites;
		public dynamic SettlementActionPrerequisites;
		public dynamic SettlementPropertyPrerequisites;
		public bool SkipWaitingTurns;
		public dynamic SlaveTutorials;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SocietyPrerequisite SocietyPrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.TutorialAnchorSpecific SpecificAnchor;
		public Cyrotor.Mercury.Data.Tutorial.TutorialSubDomain SubDomain;
		public string TitleLocalization;
		public int TutorialBoxSize;
		public dynamic TutorialChainNextElement;
		public dynamic UITargets;
	}
}
