/*
 * Shows the in-game top banner, which holds the pause menu, encyclopedia and help-layer controls,
 * the terrain layer toggles, and a group of ping toggles. Unity window lifecycle calls drive it.
 * Load and Unload wire the widget events. PostLoad finds the help layer screen and waits for the
 * encyclopedia service. OnPresentationStarted and OnPresentationShuttingDown subscribe to and
 * unsubscribe from snapshot change events. Refresh and snapshot events keep toggle states, ping
 * visibility and tooltips in step with the game. Keyboard shortcuts reach the same handlers
 * through static methods that look up the banner window.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	public class MenuBanner : GameWindow, IUIInputDeviceDependent
	{
		/// <summary>
		/// Child group that gets forwarded lifecycle calls (start, shutdown, post-load, pre-unload,
		/// empire change) and visibility updates from this banner.
		/// </summary>
		[SerializeField]
		private MenuBanner_PingsGroup pingsGroup;

		[SerializeField]
		private UITransform layerToggleGroup;

		[Header("Menu Buttons"), SerializeField]
		private UIButton pauseMenuButton;

		[SerializeField]
		private UIButton encyclopediaButton;

		[SerializeField]
		private UIToggle helpLayerToggle;

		[SerializeField]
		private UITooltip helpLayerTooltip;

		/// <summary>
		/// Looked up in PostLoad and released in PreUnload; Refresh and the visibility handler read
		/// it in between.
		/// </summary>
		[NonSerialized]
		private HelpLayerScreen helpLayerScreen;

		/// <summary>
		/// The help toggle's original parent, captured in Load, so the toggle can be moved back
		/// after the help layer screen borrows it.
		/// </summary>
		[NonSerialized]
		private Transform helpLayerToggleAnchor;

		[Header("Layer Toggles"), SerializeField]
		private UIToggle terrainGridToggle;

		[SerializeField]
		private UIToggle terrainResourcesToggle;

		[SerializeField]
		private UIToggle iconicHexagonsToggle;

		[NonSerialized]
		private IEncyclopediaService encyclopediaService;

		/// <summary>
		/// Set by ForceButtonsVisibility. Pings are shown only while this is true and the local
		/// empire knows at least one major empire.
		/// </summary>
		[NonSerialized]
		private bool areButtonsGloballyHided;

		public override IEnumerator OnPresentationStarted()
		{
			// The base start finishes before the pings group and the toggles are initialised.
			yield return base.OnPresentationStarted();

			this.pingsGroup.OnPresentationStarted();

			// The toggles take their start state from the presentation controllers rather than
			// from saved UI state, except iconic hexagons, which always starts off.
			this.terrainGridToggle.State = PresentationGridController.GridDisplayed;
			this.terrainResourcesToggle.State = PresentationFimsController.IsFimsRendererVisible;
			this.iconicHexagonsToggle.State = false;

			GameSnapshot gameSnapshot = Snapshots.GameSnapshot;
			// Any change to game presentation data marks the banner dirty so the next Refresh
			// runs. The matching unsubscribe is in OnPresentationShuttingDown.
			gameSnapshot.PresentationDataChanged += this.Dirtyfy;

			DiplomaticSnapshot diplomaticSnapshot = Snapshots.DiplomaticSnapshot;
			diplomaticSnapshot.PresentationDataChanged += this.DiplomaticSnapshot_PresentationDataChanged;
		}

		/// <summary>
		/// Undoes OnPresentationStarted in reverse order: it unsubscribes from both snapshots
		/// before shutting down the pings group and the base.
		/// </summary>
		public override void OnPresentationShuttingDown()
		{
			GameSnapshot gameSnapshot = Snapshots.GameSnapshot;
			gameSnapshot.PresentationDataChanged -= this.Dirtyfy;

			DiplomaticSnapshot diplomaticSnapshot = Snapshots.DiplomaticSnapshot;
			diplomaticSnapshot.PresentationDataChanged -= this.DiplomaticSnapshot_PresentationDataChanged;

			this.pingsGroup.OnPresentationShuttingDown();
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			this.pingsGroup.OnLocalEmpireChange(localEmpireIndex);
		}

		public void OnInputDeviceChanged()
		{
			// Tooltips are rebuilt only while the banner is visible. A hidden banner picks up the
			// new shortcut symbol on its next Refresh.
			if (!base.Shown)
				return;

			this.RefreshTooltips();
		}

		internal void RequestTerrainGridToggleShortcut()
		{
			// Flips the toggle, then calls the same handler a click reaches, so the grid display
			// follows the new state.
			this.terrainGridToggle.State = !this.terrainGridToggle.State;
			this.TerrainGridToggle_Switch(this.terrainGridToggle, this.terrainGridToggle.State);
		}

		internal void RequestTerrainRessourcesToggleShortcut()
		{
			this.terrainResourcesToggle.State = !this.terrainResourcesToggle.State;
			this.TerrainResourcesToggle_Switch(this.terrainResourcesToggle, this.terrainResourcesToggle.State);
		}

		internal void RequestIconicHexagonToggleShortcut()
		{
			this.iconicHexagonsToggle.State = !this.iconicHexagonsToggle.State;
			this.IconicHexagonsToggle_Switch(this.iconicHexagonsToggle, this.iconicHexagonsToggle.State);
		}

		/// <summary>
		/// The same flag drives both the layer toggle group's visibility and, through
		/// UpdatePingsGroupVisibility, half of the pings group condition.
		/// </summary>
		internal void ForceButtonsVisibility(bool state)
		{
			this.areButtonsGloballyHided = state;
			this.layerToggleGroup.VisibleSelf = state;

			this.UpdatePingsGroupVisibility();
		}

		protected override void Load()
		{
			// Child widgets are loaded before base.Load, and their events are subscribed only
			// after it.
			this.pauseMenuButton.LoadIfNecessary();
			this.encyclopediaButton.LoadIfNecessary();
			this.helpLayerToggle.LoadIfNecessary();
			
			this.terrainGridToggle.LoadIfNecessary();
			this.terrainResourcesToggle.LoadIfNecessary();
			this.iconicHexagonsToggle.LoadIfNecessary();

			base.Load();

			// Must come after the child loads, because HelpLayerScreen_VisibilityChange reparents
			// the toggle back to this anchor.
			this.helpLayerToggleAnchor = this.helpLayerToggle.transform.parent;

			this.pauseMenuButton.LeftClick += this.PauseMenuButton_LeftClick;
			this.encyclopediaButton.LeftClick += this.EncyclopediaButton_LeftClick;
			this.helpLayerToggle.Switch += this.HelpLayerButton_Switch;

			this.terrainGridToggle.Switch += this.TerrainGridToggle_Switch;
			this.terrainResourcesToggle.Switch += this.TerrainResourcesToggle_Switch;
			this.iconicHexagonsToggle.Switch += this.IconicHexagonsToggle_Switch;
		}

		/// <summary>
		/// Unsubscribes every handler added in Load and drops the saved anchor.
		/// </summary>
		protected override void Unload()
		{
			this.terrainGridToggle.Switch -= this.TerrainGridToggle_Switch;
			this.terrainResourcesToggle.Switch -= this.TerrainResourcesToggle_Switch;
			this.iconicHexagonsToggle.Switch -= this.IconicHexagonsToggle_Switch;
			this.pauseMenuButton.LeftClick -= this.PauseMenuButton_LeftClick;
			this.encyclopediaButton.LeftClick -= this.EncyclopediaButton_LeftClick;
			this.helpLayerToggle.Switch -= this.HelpLayerButton_Switch;
			this.helpLayerToggleAnchor = null;

			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			// Ping groups post load
			this.pingsGroup.PostLoad();

			// Help layer
			helpLayerScreen = WindowsUtils.GetWindow<HelpLayerScreen>();
			// Subscribes so that showing or hiding the help layer from anywhere moves and updates
			// this banner's toggle. PreUnload removes the handler.
			helpLayerScreen.VisibilityChange += this.HelpLayerScreen_VisibilityChange;

			// Service getters
			yield return Services.DoWaitForBindService((IEncyclopediaService s) =>
			{
				this.encyclopediaService = s;
				return;
			});
			
			// Encyclopedia
			if (!this.encyclopediaService.IsOnline)
			{
				// When the service is offline, the encyclopedia button stays visible but is not
				// interactive, and its tooltip shows the translated offline-game failure text.
				this.encyclopediaButton.UITransform.InteractiveSelf = false;
				this.encyclopediaButton.GetTooltip().Message = FailureUtils.GenerateFailures(Cyrotor.Mercury.Simulation.FailureFlags.OfflineGame).Translate(true);
			}
		}

		protected override void PreUnload()
		{
			// The null check covers an unload that happens before PostLoad assigned the screen.
			if (this.helpLayerScreen != null)
			{
				this.helpLayerScreen.VisibilityChange -= this.HelpLayerScreen_VisibilityChange;
				this.helpLayerScreen = null;
			}

			this.pingsGroup.PreUnload();
			this.encyclopediaService = null;

			base.PreUnload();
		}

		protected override void Refresh()
		{
			base.Refresh();

			// Toggle Buttons
			this.UpdatePingsGroupVisibility();

			// Toggle Help Layer
			this.helpLayerToggle.State = helpLayerScreen.Shown;

			// The iconic hexagons toggle appears only when the current empire owns at least one
			// city. For example, with a CityCount of 0 it is hidden.
			bool hasCity = Utils.GameUtils.GetCurrentEmpireInfo().CityCount > 0;
			iconicHexagonsToggle.UITransform.VisibleSelf = hasCity;

			this.RefreshTooltips();
		}

		/// <summary>
		/// Static shortcut entry points find the banner window and reuse its toggle-flip methods.
		/// </summary>
		[PresentationShortcut(Cyrotor.Mercury.Presentation.PresentationGameShortcut.ShortcutToggleFims, "Presentation.Game.{0}")]
		private static void ShortcutToggleFims()
		{
			WindowsUtils.GetWindow<MenuBanner>().RequestTerrainRessourcesToggleShortcut();
		}

		[PresentationShortcut(Cyrotor.Mercury.Presentation.PresentationGameShortcut.ShortcutToggleHex, "Presentation.Game.{0}")]
		private static void ShortcutToggleHex()
		{
			WindowsUtils.GetWindow<MenuBanner>().RequestTerrainGridToggleShortcut();
		}

		[PresentationShortcut(Cyrotor.Mercury.Presentation.PresentationGameShortcut.ShortcutToggleIconicHexagones, "Presentation.Game.{0}")]
		private static void ShortcutToggleIconicHexagones()
		{
			WindowsUtils.GetWindow<MenuBanner>().RequestIconicHexagonToggleShortcut();
		}

		private void RefreshTooltips()
		{
			// While the help layer is shown, the tooltip is cleared. Otherwise it names the bound
			// key, or falls back to a no-shortcut message key when InputUtils returns no symbol.
			if (!WindowsUtils.GetWindow<HelpLayerScreen>().Shown)
			{
				string actionSymbol = InputUtils.GetActionSymbol(InputAction.ToggleHelpLayer);
				if (!string.IsNullOrEmpty(actionSymbol))
				{
					this.helpLayerTooltip.Message = Utils.TextUtils.StartLocalize("%MenuBannerHelpLayerDescription", 1)
						.AddParam(actionSymbol, false)
						.Translate("Open the help layer (available by pressing the {0} key as well).");
				}
				else
				{
					this.helpLayerTooltip.Message = "%MenuBannerHelpLayerDescription_NoShortcut";
				}
			}
			else
			{
				this.helpLayerTooltip.Message = string.Empty;
			}
		}

		private void TerrainGridToggle_Switch(IUIToggle toggle, bool state)
		{
			PresentationGridController.DisplayGrid(state);
		}

		private void TerrainResourcesToggle_Switch(IUIToggle toggle, bool state)
		{
			PresentationFimsController.SetOverrallFIMS(state);
			// Reports the interaction, by this toggle's stamp, to the tutorial controller.
			PresentationTutorialController.OnUIComponentInteraction(ref terrainResourcesToggle.Stamp);
		}

		private void IconicHexagonsToggle_Switch(IUIToggle toggle, bool state)
		{
			// The state is inverted because the call sets a hidden flag. Toggle on (true) means
			// CityTiles are not hidden.
			PresentationCameraController.SetRenderFeatureHidden(RenderFeatures.CityTiles, !state);
		}

		private void UpdatePingsGroupVisibility()
		{
			// Pings show only when both conditions hold. For example, a flag of true but no known
			// major empire hides them.
			this.pingsGroup.UpdateVisibility(this.areButtonsGloballyHided && Utils.GameUtils.IsAnyMajorEmpireKnownByLocalEmpire(), false);
		}

		private void PauseMenuButton_LeftClick(IUIButton button)
		{
			PauseMenuModalWindow window = WindowsUtils.GetWindow<PauseMenuModalWindow>();
			// A second click while the pause menu is already open does nothing.
			if (window.Shown)
			{
				return;
			}

			WindowsUtils.ShowWindow(window, false);
		}

		private void EncyclopediaButton_LeftClick(IUIButton button)
		{
			BrowserModalWindow.OpenAddress(this.encyclopediaService.WikiEndPoint, null, "QRCodeEncyclopedia");
			PresentationTutorialController.OnUIComponentInteraction(ref this.encyclopediaButton.Stamp);
		}

		private void HelpLayerButton_Switch(IUIToggle toggle, bool state)
		{
			WindowsUtils.UpdateWindowVisibility<HelpLayerScreen>(state, false);
			PresentationTutorialController.OnUIComponentInteraction(ref this.helpLayerToggle.Stamp);
		}

		private void HelpLayerScreen_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
		{
			// The global position is read before reparenting and restored afterwards, so the
			// toggle stays at the same spot on screen while it moves between the banner and the
			// help layer screen's anchor.
			Vector3 position = this.helpLayerToggle.UITransform.GlobalPosition;
			if (this.helpLayerScreen.Shown)
			{
				this.helpLayerToggle.State = true;
				this.helpLayerToggle.transform.parent = this.helpLayerScreen.HelpLayerToggleAnchor;
			}
			else
			{
				this.helpLayerToggle.State = false;
				this.helpLayerToggle.transform.parent = this.helpLayerToggleAnchor;
			}
			this.helpLayerToggle.UITransform.SetGlobalPosition(position);

			this.RefreshTooltips();
		}

		private void DiplomaticSnapshot_PresentationDataChanged()
		{
			// Diplomatic changes can change which major empires are known, so visibility is
			// recomputed and the ping data is forced to refresh.
			this.UpdatePingsGroupVisibility();
			this.pingsGroup.DirtyfyAndForceRefreshData();
		}
	}
}
