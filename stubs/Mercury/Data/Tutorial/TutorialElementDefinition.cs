// Stand-in for the game's data TutorialElementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class TutorialElementDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.Tutorial.LevelDependentPrerequisites AdvancedPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.AffinityPrerequisites AffinityPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ArmyActionPrerequisite[] ArmyActionPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ArmyCompositionPrerequisite[] ArmyCompositionPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ArmyPropertyPrerequisite[] ArmyPropertyPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.BattlePanelPrerequisite BattlePanelPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.BattlePropertyPrerequisite[] BattlePropertyPrerequisites;
		public Cyrotor.Mercury.Data.Tutorial.LevelDependentPrerequisites BeginnerPrerequisites;
		public Cyrotor.Mercury.Data.Tutorial.TutorialCategory Category;
		public bool CompleteOnTutorialClosed;
		public Cyrotor.Mercury.Data.Tutorial.TutorialCompletionActionType[] CompletionActions;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ConstructiblePrerequisite ConstructiblePrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.CuriosityPrerequisite CuriosityPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DepositPrerequisite DepositPrerequisite;
		public string DescriptionLocalization;
		public Cyrotor.Mercury.Data.Tutorial.TutorialBinding[] DescriptionLocalizationBindings;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DiplomacyPropertyPrerequisite[] DiplomacyPropertyPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DistrictPlacementPrerequisite DistrictPlacementPrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.TutorialDomain Domain;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.EmpirePropertyPrerequisite[] EmpirePropertyPrerequisites;
		public Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite[] EntityStatusPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.EraPrerequisite EraPrerequisite;
		public bool ForceTutorialBoxOverlay;
		public string InstructionLocalization;
		public Cyrotor.Mercury.Data.Tutorial.TutorialBinding[] InstructionLocalizationBindings;
		public bool IsReminder;
		public Cyrotor.Mercury.Data.Tutorial.TutorialLevel Level;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.MinorFactionPrerequisite MinorFactionPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.NotificationPrerequisite NotificationPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PathCuriosityPrerequisite[] PathCuriosityPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ReligionPropertyPrerequisite[] ReligionPropertyPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SettlementActionPrerequisite[] SettlementActionPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SettlementPropertyPrerequisite[] SettlementPropertyPrerequisites;
		public bool SkipWaitingTurns;
		public Cyrotor.Framework.DatatableElementReference[] SlaveTutorials;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SocietyPrerequisite SocietyPrerequisite;
		public Cyrotor.Mercury.Data.Tutorial.TutorialAnchorSpecific SpecificAnchor;
		public Cyrotor.Mercury.Data.Tutorial.TutorialSubDomain SubDomain;
		public string TitleLocalization;
		public Cyrotor.Mercury.Data.Tutorial.TutorialBoxSize TutorialBoxSize;
		public Cyrotor.Framework.DatatableElementReference TutorialChainNextElement;
		public Cyrotor.UI.UITarget[] UITargets;
	}
}
