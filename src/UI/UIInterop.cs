/*
 * Declares UI enums and the interfaces through which UI screens reach each other: tooltip
 * auto-fill, pin item, aftermath, end-game statistic and diplomatic mode enums; input binding and
 * screen-edge clamping flags; and contracts for the avatar editor, avatar pictures, background
 * widgets, the battle aftermath screen and the battle army screen with its panels. A panel is
 * handed its screen through PostLoad and offers show, hide, refresh, clear and input-catching
 * calls.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[System.Flags]
	public enum ActionItemTooltipAutoFill
	{
		None = 0,
		Title = 1,
		Description = 2,
		DebugInfo = 4,
		/// <summary>
		/// All is Title | Description (3) and leaves out DebugInfo (4), so All.HasFlag(DebugInfo)
		/// is false. NoDescription has the same value as Title, 1, so the two names are one value
		/// and ToString may print either.
		/// </summary>
		All = 3,
		NoDescription = 1
	}

	[CanGenerateUIMapper]
	public enum AdministrativeCenterPinItemType
	{
		[ExcludeFromUIMapperGeneration]
		None,
		TradeRoad,
		AntiAirCombatStrength,
		Faith,
		/// <summary>
		/// Count is 4 and also counts the None slot at 0.
		/// </summary>
		[ExcludeFromUIMapperGeneration]
		Count
	}

	[CanGenerateUIMapper]
	public enum AftermathBreakdownGroupType
	{
		[ExcludeFromUIMapperGeneration]
		None,
		Statistics,
		Units,
		Extensions,
		TradeRoads
	}

	[CanGenerateUIMapper]
	public enum AftermathBreakdownItemType
	{
		[ExcludeFromUIMapperGeneration]
		None,
		CombatStrength,
		Health,
		UnitClass,
		ConstructibleCategory,
		Settlement,
		Territory
	}

	[CanGenerateUIMapper]
	public enum BattleArmyScreenMode
	{
		InBattle,
		Reinforcement,
		ExternalSupport,
		[ExcludeFromUIMapperGeneration]
		Count
	}

	[System.Flags]
	public enum BindingType
	{
		None = 0,
		Primary = 1,
		Secondary = 2,
		/// <summary>
		/// All three bindings together give 7.
		/// </summary>
		Gamepad = 4
	}

	[CanGenerateUIMapper]
	public enum BombardmentAftermathScreen_Controls
	{
		[ExcludeFromUIMapperGeneration]
		None,
		PreviousAftermathButton,
		NextAftermathButton,
		PreviousTargetButton,
		NextTargetButton,
		CloseButton
	}

	[CanGenerateUIMapper]
	public enum DiplomaticScreenMode
	{
		Relations,
		Trade,
		Treaties,
		Crisis,
		WarResolution,
		/// <summary>
		/// The main page of the screen (the relation itself), whose alerts are the pending
		/// propositions.
		/// </summary>
		Main,
		/// <summary>
		/// The mood messages of the other empire.
		/// </summary>
		MoodMessages,
		/// <summary>
		/// The crisis tab while at war beside an ally.
		/// </summary>
		CrisisAlly,
		/// <summary>
		/// None comes last, at 8, so default(DiplomaticScreenMode) is Relations, not None.
		/// </summary>
		[ExcludeFromUIMapperGeneration]
		None
	}

	[CanGenerateUIMapper]
	public enum EndGameStatisticInfoType
	{
		[ExcludeFromUIMapperGeneration]
		Invalid,
		BestCity,
		LongestWar,
		NumberOfCuriosities,
		LongestIdeology,
		NumberOfTerritories,
		NumberOfExtensions,
		NumberOfWonBattles,
		NumberOfKilledUnits
	}

	[CanGenerateUIMapper(UIMapperType = "EndGameStatisticTypeUIMapper")]
	public enum EndGameStatisticType
	{
		[ExcludeFromUIMapperGeneration]
		Invalid,
		Fame,
		Food,
		Industry,
		Money,
		Science,
		Influence,
		Stability,
		Populations,
		ReligionFollowers,
		Technologies,
		TradeRoads,
		Units,
		Cities
	}

	[System.Flags]
	public enum GeolocClamping
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
		/// <summary>
		/// Combinations: Vertical is Top | Bottom (1 | 2 = 3) and Horizontal is Left | Right (4 | 8
		/// = 12). Each corner joins one vertical and one horizontal bit, for example TopRight = 1 |
		/// 8 = 9 and BottomLeft = 2 | 4 = 6.
		/// </summary>
		Horizontal = 0xC,
		Vertical = 3,
		TopLeft = 5,
		TopRight = 9,
		BottomLeft = 6,
		BottomRight = 0xA
	}

	public interface IActionAppendix
	{
		void LoadIfNecessary();
	}

	public interface IAllMilitaryForcesWindow
	{
		AllMilitaryForcesWindow.ListingMode CurrentListingMode
		{
			get;
		}

		AllMilitaryForcesWindow.Sort CurrentSort
		{
			get;
		}

		bool DescendingToggleState
		{
			get;
		}
	}

	public interface IAvatarEditorSettingGroup
	{
		AvatarEditorSettingItem SelectedSettingItem
		{
			get;
		}

		void ChangeSetting(AvatarEditorSettingItem settingItem);
	}

	public interface IAvatarEditorWindow
	{
		void ChangeTab(int tabIndex, bool instant = false);

		void ChangePreset(int index, bool instant = false);

		void ChangeSetting(DatatableElementWithByteKey settingDefinition);

		AvatarEditorSettingItem GetOrCreateSettingItem(bool isColor, UITransform parent);

		void ReleaseSettingItem(AvatarEditorSettingItem settingItem);
	}

	public interface IAvatarPictureService : Cyrotor.Framework.IService
	{
		Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest GetOrCreateLobbySlotAvatarPictureRequest(ref Cyrotor.Mercury.Avatar.AvatarSummary avatarSummary);

		/// <summary>
		/// Takes the same AvatarPictureRequest type that GetOrCreateLobbySlotAvatarPictureRequest
		/// returns, and gives the texture through an out parameter beside a bool result.
		/// </summary>
		bool TryGetLobbySlotAvatarPicture(Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest request, out Cyrotor.UI.UITexture texture);
	}

	public interface IBackgroundWidget
	{
		Color OuterBorderColor
		{
			get; set;
		}

		float OuterBorderThickness
		{
			get; set;
		}

		float OuterBorderMargin
		{
			get; set;
		}

		Color BorderColor
		{
			get; set;
		}

		UIGradient BorderGradient
		{
			get; set;
		}

		float BorderThickness
		{
			get; set;
		}

		Color BackgroundColor
		{
			get; set;
		}

		UIGradient BackgroundGradient
		{
			get; set;
		}

		Color HighlightColor
		{
			get; set;
		}

		UIGradient HighlightGradient
		{
			get; set;
		}
	}

	public interface IBattleAftermathScreen
	{
		Cyrotor.Mercury.Simulation.SimulationEntityGUID LastBattleGuid
		{
			get;
		}

		int SelectedBattleAftermathContenderEmpireIndex
		{
			get;
		}

		void SelectBattleAftermathContender(ref BattleAftermathInfo battleAftermathInfo, int empireIndex, bool instant = false);
	}

	public interface IBattleArmyScreen
	{
		UITransform UITransform
		{
			get;
		}

		float MaximumHeight
		{
			get;
		}

		IBattleScreen BattleScreen
		{
			get;
		}

		/// <summary>
		/// selected defaults to true, so SelectUnit(guid) passes true. Defaults on interface
		/// members come from the static type at the call site, so a call through this interface
		/// uses true even if the implementing class declares another default.
		/// </summary>
		void SelectUnit(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID, bool selected = true);

		bool IsBattleUnitSelected(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID);

		void ChangeToBattleExternalSupportCursorIfNecessary(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID);

		bool IsExternalEntitySelected(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID);
	}

	public interface IBattleArmyScreenPanel
	{
		bool Shown
		{
			get;
		}

		void PostLoad(IBattleArmyScreen battleArmyScreen);

		void PreUnload();

		void OnPresentationStarted();

		void OnPresentationShuttingDown();

		/// <summary>
		/// The event is taken by ref, so a panel can change the caller's InputEvent in place before
		/// returning its bool.
		/// </summary>
		bool CatchNextInputEvent(ref InputEvent inputEvent);

		void Show(bool instant = false);

		void Hide(bool instant = false);

		void UpdateVisibility(bool visibility, bool instant = false);

		void RefreshNow();

		void Clear();
	}
}
