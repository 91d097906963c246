/*
 * Shows god-mode debug controls on the settlement screen for cities: one button forces the
 * selected city under the local empire's ownership, and the other destroys the settlement on its
 * tile. Whether the panel appears is decided by ShouldBeShown, while Refresh only decides if the
 * capture button can be clicked, using the session service fetched in OnPresentationStarted. Load
 * attaches the click handlers and Unload detaches them. Each handler checks god mode again, then
 * posts an order through the sandbox manager for the settlement in the current cursor snapshot.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_DebugPanel : UIPanel, ISettlementScreenPanel
	{
		[Header("DebugButtons")]
		[SerializeField]
		private SquircleButton captureCityDebugButton;

		[SerializeField]
		private SquircleButton destroySettlementButton;

		/// <summary>
		/// Set in OnPresentationStarted and cleared in OnPresentationShuttingDown; Refresh
		/// dereferences it, so a refresh outside that window would hit a null reference.
		/// </summary>
		private ISessionService sessionService;

		bool ISettlementScreenPanel.Shown => base.Shown;

		public void PostLoad(ISettlementScreen settlementScreen = null)
		{
		}

		public void PreUnload()
		{
		}

		public void OnPresentationStarted()
		{
			sessionService = Services.GetService<ISessionService>();
		}

		public void OnPresentationShuttingDown()
		{
			sessionService = null;
		}

		/// <summary>
		/// True only while god mode is on and the cursor settlement has City status; any other
		/// status hides the panel.
		/// </summary>
		public bool ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			bool enabled = GodMode.Enabled;
			return enabled && settlementData.SettlementStatus == SettlementStatuses.City;
		}

		public void Bind(SettlementCursorSnapshot.Data settlementData)
		{
		}

		public void Unbind()
		{
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			base.Dirtyfy();
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Capture is clickable only outside multiplayer sessions and only for a city owned by
			// another empire; for example, a city whose empire index equals the local empire's
			// leaves the button non-interactive.
			bool isMultiplayer = sessionService.Session.SessionMode == SessionMode.Multiplayer;
			bool isLocalEmpireCity = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex == Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			captureCityDebugButton.UITransform.InteractiveSelf = (!isMultiplayer && !isLocalEmpireCity);
		}

		protected override void Load()
		{
			captureCityDebugButton.LoadIfNecessary();
			destroySettlementButton.LoadIfNecessary();
			base.Load();
			captureCityDebugButton.LeftClick += CaptureCityDebugButton_LeftClick;
			destroySettlementButton.LeftClick += DestroySettlementButton_LeftClick;
		}

		protected override void Unload()
		{
			captureCityDebugButton.LeftClick -= CaptureCityDebugButton_LeftClick;
			destroySettlementButton.LeftClick -= DestroySettlementButton_LeftClick;
			base.Unload();
		}

		private void CaptureCityDebugButton_LeftClick(IUIButton button)
		{
			// Checked again at click time, so a click made after god mode is turned off posts
			// nothing.
			if (!GodMode.Enabled)
			{
				return;
			}
			OrderForceCaptureCity order = new OrderForceCaptureCity
			{
				CityGuid = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
				NewOwnerIndex = Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex
			};
			SandboxManager.PostOrder(order);
		}

		private void DestroySettlementButton_LeftClick(IUIButton button)
		{
			if (!GodMode.Enabled)
			{
				return;
			}
			// Unlike the capture order, this order identifies the settlement by the tile index
			// derived from its world position rather than by its GUID.
			Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			EditorOrderDestroySettlement order = new EditorOrderDestroySettlement
			{
				SettlementTileIndex = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.WorldPosition.ToTileIndex()
			};
			SandboxManager.PostOrder(order);
		}
	}
}
