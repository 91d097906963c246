/*
 * Shows one territory that a surrender could transfer, as a row with a toggle and a camera-focus
 * button. Bind stores the territory index and fills the parts that depend only on the territory:
 * its name, the owner's colors and the morale cost. Refresh updates inclusion, the toggle's
 * interactivity and the failure tooltip. Toggle clicks are relayed through OnSwitch together with
 * the stored index, and the glass button moves the camera to the territory. Bind must come before
 * any click, because both handlers use territoryIndex to pick out the territory.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_SurrenderTerritoryTermItem : UIComponent, ISurrenderTermItem
	{
		/// <summary>
		/// Union of the three treaty-related territory failure flags, exposed publicly.
		/// </summary>
		public static readonly SurrenderTerritoryFailureFlags DiscardFailures = SurrenderTerritoryFailureFlags.TreatyCoreTerritory | SurrenderTerritoryFailureFlags.TreatyOwnedTerritory | SurrenderTerritoryFailureFlags.TreatyLocked;

		/// <summary>
		/// Normalized screen point used by GlassButton_LeftClick; its x is mirrored when the row
		/// lies on the left half of the view.
		/// </summary>
		private static readonly Vector2 CameraCenterOffset = new Vector2(0.45f, 0.4f);

		[SerializeField]
		private UIImage cityStroke;

		[SerializeField]
		private UIImage cityFill;

		[SerializeField]
		private UILabel cityLabel;

		[SerializeField]
		private UILabel moraleLabel;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIButton glassButton;

		private int territoryIndex = -1;

		private FixedPoint warCost = (FixedPoint)0;

		private bool isIncluded;

		public int DemandIndex => -1;

		public DemandGainType DemandGainType => DemandGainType.TerritoryLost;

		public int TerritoryIndex => territoryIndex;

		public FixedPoint WarCost => warCost;

		public bool IsIncluded => isIncluded;

		public event Action<int, bool> OnSwitch;

		public void Bind(ref SurrenderTerritoryInfo surrenderTerritoryInfo, int territory)
		{
			territoryIndex = territory;
			warCost = surrenderTerritoryInfo.WarCost;
			// Taken by ref, so the snapshot struct is not copied. territory must be a valid index
			// into the TerritoryInfo data.
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territory];
			DemandGain demandGain = new DemandGain
			{
				GainGuid = territoryInfo.GUID
			};
			// The title comes from a DemandGain that carries only the territory's GUID and is
			// localized for the other empire.
			cityLabel.Text = Utils.GameUtils.Diplomacy.LocalizeDemandGainTitle(DemandGainType.TerritoryLost, ref demandGain, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
			ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[territoryInfo.SettlementIndex];
			// The color belongs to the empire that owns the territory's settlement.
			Color empireColor = Utils.GameUtils.GetEmpireColor((int)settlementInfo.EmpireIndex, EmpireColor.Tertiary);
			// The fill keeps its current alpha and takes only the RGB of the empire color. The
			// stroke takes the full color, alpha included.
			float fillAlpha = cityFill.Color.a;
			cityFill.Color = new Color(empireColor.r, empireColor.g, empireColor.b, fillAlpha);
			cityStroke.Color = empireColor;
			moraleLabel.Text = $"{surrenderTerritoryInfo.WarCost.Format()} [morale]";
		}

		public void Unbind()
		{
			// Only the index is cleared; warCost and the labels keep their values until the next
			// Bind.
			territoryIndex = -1;
		}

		public void Refresh(ref SurrenderTerritoryInfo surrenderTerritoryInfo)
		{
			isIncluded = surrenderTerritoryInfo.Included;
			toggle.State = surrenderTerritoryInfo.Included;
			SurrenderTerritoryFailureFlags failureFlags = surrenderTerritoryInfo.FailureFlags;
			// A territory with no connectivity counts as disconnected from the liege even if the
			// incoming flags say nothing about it. The flag is added only to the local copy.
			if (surrenderTerritoryInfo.Connectivity == SurrenderTerritoryConnectivity.None)
			{
				failureFlags |= SurrenderTerritoryFailureFlags.TreatyDisconnectedFromLiege;
			}
			// Only the toggle's interactivity changes here, so the glass button stays clickable
			// when failures exist.
			toggle.UITransform.InteractiveSelf = failureFlags == SurrenderTerritoryFailureFlags.None;
			// The tooltip shows only the first failure.
			tooltip.Message = Helpers.FailureUtils.GenerateFailures(failureFlags).Translate(displayOnlyFirstFailure: true);
		}

		public void SetSiblingIndex(int index)
		{
			base.transform.SetSiblingIndex(index);
		}

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			glassButton.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
			glassButton.LeftClick += GlassButton_LeftClick;
		}

		protected override void Unload()
		{
			toggle.Switch -= Toggle_Switch;
			glassButton.LeftClick -= GlassButton_LeftClick;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The index is included so one listener can tell rows apart. After Unbind it is -1.
			this.OnSwitch?.Invoke(territoryIndex, state);
		}

		private void GlassButton_LeftClick(IUIButton source)
		{
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref glassButton.Stamp);
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
			Vector2 normalizedFocusPoint = CameraCenterOffset;
			// When the row's center is left of the fullscreen view's center, x is mirrored: 0.45
			// becomes 0.55. y stays at 0.4.
			if (UITransform.GlobalRect.center.x < UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect.center.x)
			{
				normalizedFocusPoint.x = 1f - normalizedFocusPoint.x;
			}
			Presentation.Presentation.PresentationCameraController.CenterCameraAt(territoryInfo.AdministrativeDistrictTileIndex, normalizedFocusPoint);
		}
	}
}
