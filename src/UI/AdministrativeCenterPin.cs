/*
 * Drives the on-map pin for an administrative center: the owner empire's icon and gradient, the
 * territory name, a details group and three action buttons, all driven by the bound
 * AdministrativeCenterInfo and the pins config flags. Lifecycle runs PostLoad, Load and Bind, then
 * Refresh or OnBeginShow, which both go through InternalRefresh to one refresh method per section;
 * Unbind, Unload and PreUnload undo these steps in reverse. Detaching a territory goes through a
 * confirmation box and posts an order, and the order's ticket keeps the button disabled until the
 * order completes, is cancelled or throws. Size-change events keep the name/details width and the
 * bottom buttons' top offset in step with the content.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AdministrativeCenterPin : Pin<AdministrativeCenterInfo>
	{
		/// <summary>
		/// Hiding flags handed to the detach button in PostLoad. The button's UpdateVisibility uses
		/// them, and its result, together with the config bit, decides whether the button is shown
		/// at all; other failures leave it shown but non-interactive.
		/// </summary>
		private static readonly FailureFlags DetachTerritoryHidingFailureFlags = FailureFlags.AssociatedStateNotExists | FailureFlags.EmpireMoodTooLow | FailureFlags.ExistingQueueItemNotCompatible | FailureFlags.TerritoryIsSettlementCenter;

		[NonSerialized]
		private TitleAndDescription pinCategoryPictoTooltipTarget = new TitleAndDescription("%AdministrativeCenterPinTitle", "%AdministrativeCenterPinDescription", null);

		[SerializeField]
		private UITransform ownerAndDetailsGroup;

		[Header("Owner")]
		[SerializeField]
		private UIShowable ownerShowable;

		[SerializeField]
		private UIImage ownerIcon;

		[SerializeField]
		private UIAbstractImage ownerBackground;

		[Header("NameAndDetails")]
		[SerializeField]
		private UITransform nameAndDetailsGroup;

		[SerializeField]
		private UIShowable territoryNameShowable;

		[SerializeField]
		private UILabel territoryNameLabel;

		[SerializeField]
		private AdministrativeCenterPin_DetailsGroup details;

		[Header("Buttons")]
		[SerializeField]
		private UITransform bottomButtonsGroup;

		[SerializeField]
		private UIShowable detachTerritoryShowable;

		[SerializeField]
		private SettlementActionButton detachTerritoryButton;

		[SerializeField]
		private UIShowable cultureConversionShowable;

		[SerializeField]
		private UIButton cultureConversionButton;

		[SerializeField]
		private UITooltip cultureConversionButtonTooltip;

		[SerializeField]
		private UIShowable religionConversionShowable;

		[SerializeField]
		private UIButton religionConversionButton;

		[SerializeField]
		private UITooltip religionConversionButtonTooltip;

		[SerializeField]
		private UITooltip pinCategoryPictoTooltip;

		[Header("Others")]
		[SerializeField]
		private UITransform pinLine;

		/// <summary>
		/// Ticket of the detach order in flight. It is non-null only between posting the order and
		/// its completion, cancel or exception callback, and while it is set, refreshes keep the
		/// detach button non-interactive.
		/// </summary>
		private PostOrderTicket detachTerritoryOrderTicket;

		public UITransform PinLine => pinLine;

		public override void Bind(AdministrativeCenterInfo presentationInfo)
		{
			// The base binds first because details.Bind reads PresentationInfoRef from this pin.
			base.Bind(presentationInfo);
			details.Bind(this);
		}

		public override void Unbind()
		{
			// Details unbind before the base, while this pin still holds its info.
			details.Unbind();
			base.Unbind();
		}

		public override bool IsBoundTo(AdministrativeCenterInfo presentationInfo)
		{
			// Matches by simulation entity GUID only, so a new info value for the same entity
			// counts as already bound.
			return PresentationInfo.SimulationEntityGuid == presentationInfo.SimulationEntityGuid;
		}

		public override void PostLoad(PinsSubset_Old<AdministrativeCenterInfo> pinsSubset)
		{
			base.PostLoad(pinsSubset);
			details.PostLoad();
			// The detach button is bound to the DetachFragment action with the hiding flags above,
			// and PreUnload unbinds it before base.PreUnload.
			detachTerritoryButton.Bind(SettlementActionType.DetachFragment, TooltipUtils.ActionControls, DetachTerritoryHidingFailureFlags, ActionItemTooltipAutoFill.All);
		}

		public override void PreUnload()
		{
			details.PreUnload();
			detachTerritoryButton.Unbind();
			base.PreUnload();
		}

		protected override void Load()
		{
			// Child elements are loaded before base.Load and handlers are attached after it;
			// Unload detaches the same handlers before calling base.Unload.
			detachTerritoryButton.LoadIfNecessary();
			cultureConversionButton.LoadIfNecessary();
			religionConversionButton.LoadIfNecessary();
			territoryNameShowable.LoadIfNecessary();
			details.LoadIfNecessary();
			pinCategoryPictoTooltip.LoadIfNecessary();
			base.Load();
			pinCategoryPictoTooltip.Bind(TooltipUtils.TitleAndDescription, pinCategoryPictoTooltipTarget);
			detachTerritoryButton.LeftClick += DetachTerritoryButton_LeftClick;
			cultureConversionButton.LeftClick += CultureConversionButton_LeftClick;
			religionConversionButton.LeftClick += ReligionConversionButton_LeftClick;
			ownerAndDetailsGroup.PositionOrSizeChange += OwnerAndDetailsGroup_PositionOrSizeChange;
			territoryNameShowable.UITransform.PositionOrSizeChange += TerritoryName_PositionOrSizeChange;
			details.UITransform.PositionOrSizeChange += DetailsShowable_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			detachTerritoryButton.LeftClick -= DetachTerritoryButton_LeftClick;
			cultureConversionButton.LeftClick -= CultureConversionButton_LeftClick;
			religionConversionButton.LeftClick -= ReligionConversionButton_LeftClick;
			ownerAndDetailsGroup.PositionOrSizeChange -= OwnerAndDetailsGroup_PositionOrSizeChange;
			territoryNameShowable.UITransform.PositionOrSizeChange -= TerritoryName_PositionOrSizeChange;
			details.UITransform.PositionOrSizeChange -= DetailsShowable_PositionOrSizeChange;
			pinCategoryPictoTooltip.Unbind();
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Always refreshes instantly on show, regardless of the instant argument.
			InternalRefresh(instant: true);
		}

		protected override void Refresh()
		{
			base.Refresh();
			InternalRefresh();
		}

		private void InternalRefresh(bool instant = false)
		{
			// Reads the info by ref and the config flags once, then refreshes each section in a
			// fixed order; the detach button gets only the embedded DetachSettlementActionInfo.
			ref AdministrativeCenterInfo presentationInfoRef = ref PresentationInfoRef;
			AdministrativeCenterPinsConfig pinsConfig = GetPinsConfig<AdministrativeCenterPinsConfig>();
			AdministrativeCenterPinsConfig.Flags configFlags = pinsConfig.ConfigFlags;
			RefreshOwner(ref presentationInfoRef, instant);
			RefreshTerritoryName(ref presentationInfoRef, configFlags, instant);
			RefreshDetails(ref presentationInfoRef, configFlags, instant);
			RefreshDetachTerritoryButton(ref presentationInfoRef.DetachSettlementActionInfo, configFlags, instant);
			RefreshCultureConversionButton(ref presentationInfoRef, configFlags, instant);
			RefreshReligionConversionButton(ref presentationInfoRef, configFlags, instant);
		}

		private void RefreshOwner(ref AdministrativeCenterInfo administrativeCenterInfo, bool instant = false)
		{
			// An owner index of byte.MaxValue (255) means no owner. The owner group is then
			// hidden, and the icon and gradient keep their previous values.
			bool hasOwner = administrativeCenterInfo.TerritoryOwnerEmpireIndex != byte.MaxValue;
			ownerShowable.UpdateVisibility(hasOwner, instant);
			if (hasOwner)
			{
				ownerIcon.Texture = Utils.GameUtils.GetEmpireIcon(administrativeCenterInfo.TerritoryOwnerEmpireIndex);
				Utils.GameUtils.FillEmpireGradient(administrativeCenterInfo.TerritoryOwnerEmpireIndex, ownerBackground.Gradient);
			}
		}

		private void RefreshTerritoryName(ref AdministrativeCenterInfo administrativeCenterInfo, AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			// A section shows only when its bit is set in the config flags, and the label text is
			// written only while the section is visible.
			bool showTerritoryName = (configFlags & AdministrativeCenterPinsConfig.Flags.TerritoryName) == AdministrativeCenterPinsConfig.Flags.TerritoryName;
			territoryNameShowable.UpdateVisibility(showTerritoryName, instant);
			if (showTerritoryName)
			{
				territoryNameLabel.Text = administrativeCenterInfo.TerritoryLocalizedName;
			}
		}

		private void RefreshDetails(ref AdministrativeCenterInfo administrativeCenterInfo, AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			bool showDetails = (configFlags & AdministrativeCenterPinsConfig.Flags.Details) == AdministrativeCenterPinsConfig.Flags.Details;
			details.UpdateVisibility(showDetails, instant);
			if (showDetails)
			{
				details.Refresh(configFlags, instant);
			}
		}

		private void RefreshDetachTerritoryButton(ref SettlementActionInfo settlementActionInfo, AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			// Visible only when the config bit is set and the button's own visibility check on the
			// current failure flags passes.
			bool showDetachButton = (configFlags & AdministrativeCenterPinsConfig.Flags.DetachTerritoryButton) == AdministrativeCenterPinsConfig.Flags.DetachTerritoryButton && detachTerritoryButton.UpdateVisibility(settlementActionInfo.FailureFlags);
			detachTerritoryShowable.UpdateVisibility(showDetachButton, instant);
			if (showDetachButton)
			{
				// The button is shown but non-interactive while a detach order is pending or any
				// failure flag is set; the failures are still passed to the button.
				bool interactive = detachTerritoryOrderTicket == null && settlementActionInfo.FailureFlags == FailureFlags.None;
				detachTerritoryButton.SetInteractive(interactive);
				detachTerritoryButton.SetFailures(settlementActionInfo.FailureFlags);
			}
		}

		private void RefreshCultureConversionButton(ref AdministrativeCenterInfo administrativeCenterInfo, AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			// Needs the config bit, a positive turn count before conversion (0 hides the button)
			// and ControlBanner allowing the society button. The tooltip then shows that count
			// formatted as a duration.
			bool showCultureConversion = (configFlags & AdministrativeCenterPinsConfig.Flags.CultureConversionButton) == AdministrativeCenterPinsConfig.Flags.CultureConversionButton && administrativeCenterInfo.NumberOfTurnBeforeCultureConversion > 0 && ControlBanner.CanShowSocietyButton();
			cultureConversionShowable.UpdateVisibility(showCultureConversion, instant);
			if (showCultureConversion)
			{
				cultureConversionButtonTooltip.Message = Utils.TextUtils.Localize("%AdministrativeCenterPin_CultureConversionDescription", Utils.FormatUtils.FormatDuration(administrativeCenterInfo.NumberOfTurnBeforeCultureConversion));
			}
		}

		private void RefreshReligionConversionButton(ref AdministrativeCenterInfo administrativeCenterInfo, AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			// Gated like the culture button, but with the religion turn count and
			// ControlBanner.CanShowReligionButton.
			bool showReligionConversion = (configFlags & AdministrativeCenterPinsConfig.Flags.CultureConversionButton) == AdministrativeCenterPinsConfig.Flags.CultureConversionButton && administrativeCenterInfo.NumberOfTurnBeforeReligionConversion > 0 && ControlBanner.CanShowReligionButton();
			religionConversionShowable.UpdateVisibility(showReligionConversion, instant);
			if (showReligionConversion)
			{
				religionConversionButtonTooltip.Message = Utils.TextUtils.Localize("%AdministrativeCenterPin_ReligionConversionDescription", Utils.FormatUtils.FormatDuration(administrativeCenterInfo.NumberOfTurnBeforeReligionConversion));
			}
		}

		private void RefreshNameAndDetailsWidth()
		{
			// Sizes the name-and-details group to the wider visible child. With details hidden it
			// takes the name width, and with the name hidden it takes the details width. Otherwise
			// it takes the larger: details 140 and name 95 give 140. With both hidden, the name
			// width is used.
			float detailsWidth = details.UITransform.Width;
			float territoryNameWidth = territoryNameShowable.UITransform.Width;
			if (details.Visibility == UIShowable.VisibilityState.HiddenSelf || details.Visibility == UIShowable.VisibilityState.Hidden)
			{
				nameAndDetailsGroup.Width = territoryNameWidth;
			}
			else if (territoryNameShowable.Visibility == UIShowable.VisibilityState.HiddenSelf || territoryNameShowable.Visibility == UIShowable.VisibilityState.Hidden)
			{
				nameAndDetailsGroup.Width = detailsWidth;
			}
			else
			{
				nameAndDetailsGroup.Width = ((detailsWidth >= territoryNameWidth) ? detailsWidth : territoryNameWidth);
			}
		}

		private bool OnDetachTerritoryConfirmation(SettlementActionType action)
		{
			// Runs when Yes is chosen. It looks up the settlement in the global snapshot by
			// SettlementIndex and posts an order to detach this territory from that city into a
			// new settlement.
			ref AdministrativeCenterInfo presentationInfoRef = ref PresentationInfoRef;
			ref SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[presentationInfoRef.SettlementIndex];
			OrderDetachTerritoryFromCity order = new OrderDetachTerritoryFromCity
			{
				CityGUID = settlementInfo.SimulationEntityGUID,
				TerritoryToDetach = presentationInfoRef.TerritoryIndex,
				CreateNewSettlement = true
			};
			// The ticket is stored and the button disabled before the callbacks are attached; each
			// callback clears the ticket so a later refresh can re-enable the button.
			detachTerritoryOrderTicket = SandboxManager.PostAndTrackOrder(order);
			detachTerritoryButton.SetInteractive(value: false);
			detachTerritoryOrderTicket.UponCompletion(DetachTerritoryOrderTicket_UponCompletion).UponCancel(DetachTerritoryOrderTicket_UponCancel).UponException(DetachTerritoryOrderTicket_UponException);
			return true;
		}

		private void DetachTerritoryButton_LeftClick(SettlementActionType action)
		{
			// No dismisses the box and does nothing else; Yes runs OnDetachTerritoryConfirmation,
			// which posts the order.
			MessageBoxButton.Data[] buttons = new MessageBoxButton.Data[2]
			{
				new MessageBoxButton.Data(MessageBox.Choice.No, null, isDismiss: true),
				new MessageBoxButton.Data(MessageBox.Choice.Yes, () => OnDetachTerritoryConfirmation(action), isDismiss: false)
			};
			ref AdministrativeCenterInfo presentationInfoRef = ref PresentationInfoRef;
			ref SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[presentationInfoRef.SettlementIndex];
			// Title and description both take the settlement's entity name as their parameter.
			string title = Utils.TextUtils.StartLocalize("%SettlementPinDetachTerritoryConfirmationTitle").AddParam(settlementInfo.EntityName.ToString()).Translate("Detach Territory " + settlementInfo.EntityName.ToString());
			string description = Utils.TextUtils.StartLocalize("%SettlementPinDetachTerritoryConfirmationDescription").AddParam(settlementInfo.EntityName.ToString()).Translate("This territory will cease to produce resources for " + settlementInfo.EntityName.ToString() + " and you will to pay to re-attach it. Are you sure?");
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = title,
				Description = description,
				Buttons = buttons
			});
		}

		private void CultureConversionButton_LeftClick(IUIButton button)
		{
			// Focuses the camera on the pin's tile using the 0.5, 0.5 fraction and the current
			// zoom ratio, then switches to the society cursor. Nothing happens if the tile gives
			// an invalid world position.
			Vector2 percent = new Vector2(0.5f, 0.5f);
			WorldPosition worldPosition = new WorldPosition(PresentationInfoRef.TileIndex);
			if (worldPosition.IsWorldPositionValid())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, percent, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio);
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSocietyCursor();
			}
		}

		private void ReligionConversionButton_LeftClick(IUIButton button)
		{
			// Same as the culture handler, but it switches to the religion cursor.
			Vector2 percent = new Vector2(0.5f, 0.5f);
			WorldPosition worldPosition = new WorldPosition(PresentationInfoRef.TileIndex);
			if (worldPosition.IsWorldPositionValid())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, percent, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio);
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToReligionCursor();
			}
		}

		private void DetachTerritoryOrderTicket_UponCompletion()
		{
			detachTerritoryOrderTicket = null;
		}

		private void DetachTerritoryOrderTicket_UponCancel()
		{
			detachTerritoryOrderTicket = null;
		}

		private void DetachTerritoryOrderTicket_UponException(Exception e)
		{
			// The exception is logged, then the ticket is cleared as on completion or cancel.
			Diagnostics.LogException(e);
			detachTerritoryOrderTicket = null;
		}

		private void OwnerAndDetailsGroup_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				// When the owner-and-details block resizes, the bottom buttons' top anchor offset
				// is set to that block's height.
				bottomButtonsGroup.TopAnchor = bottomButtonsGroup.TopAnchor.SetOffset(ownerAndDetailsGroup.Height);
			}
		}

		private void TerritoryName_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			// A resize of the name or the details recomputes the group width; changes of position
			// alone are ignored.
			if (sizeChanged)
			{
				RefreshNameAndDetailsWidth();
			}
		}

		private void DetailsShowable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				RefreshNameAndDetailsWidth();
			}
		}
	}
}
