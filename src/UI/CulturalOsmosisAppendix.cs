/*
 * Shows a collapsible appendix for one cultural osmosis event. Bind copies the event info and sets
 * the toggle picture, title and tooltip, chooses which screen button is visible and passes the
 * info on to the sale sub-panel. Every expand or collapse goes through Extend, which updates style
 * tags, the sale panel, the header, the toggle state and the layer together. Showing or hiding the
 * panel collapses it first. Unbind sets the stored pool index to -1, and the toggle handler checks
 * that index before it expands.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Diagnostics = Cyrotor.Diagnostics;
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using UnityEngine;

	public class CulturalOsmosisAppendix : UIPanel
	{
		[Header("Open Toggle")]
		[SerializeField]
		private UIToggle openToggle;

		[SerializeField]
		private UIImage openTogglePicto;

		[SerializeField]
		private UITooltip openToggleTooltip;

		[Header("Header")]
		[SerializeField]
		private UIShowable headerShowable;

		[SerializeField]
		private float headerFakeShapeMargin = 5f;

		[SerializeField]
		private UILabel culturalOsmosisEventTypeTitle;

		[SerializeField]
		private SquircleButton openTechnologyScreenButton;

		[SerializeField]
		private SquircleButton openCivicsScreenButton;

		[SerializeField]
		private SquircleButton closeButton;

		[Header("Others")]
		[SerializeField]
		private CulturalOsmosisAppendixSalePanel salePanel;

		[SerializeField]
		private StyleAdditionalTagListeners additionalTagsListeners;

		/// <summary>
		/// The pool index starts at -1, so the panel counts as unbound until Bind runs.
		/// OpenToggle_Switch refuses to act while this index is negative.
		/// </summary>
		private CulturalOsmosisEventInfo culturalOsmosisEventInfo = new CulturalOsmosisEventInfo
		{
			PoolAllocationIndex = -1
		};

		/// <summary>
		/// Clears the style tags and re-adds only Extended when expanding, so a collapse leaves
		/// none of them applied. The sale panel is updated without the instant flag, while the
		/// header follows it.
		/// </summary>
		public void Extend(bool extend, bool instant = false)
		{
			additionalTagsListeners.ClearTags(false, false);
			if (extend)
			{
				additionalTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Extended, false, instant);
			}
			additionalTagsListeners.ApplyTags(instant);
			salePanel.UpdateVisibility(extend, false);
			headerShowable.UpdateVisibility(extend, instant);
			openToggle.State = extend;
			// An expanded panel moves to the in-game pin popup layer. A collapsed one inherits its
			// parent's layer again.
			UITransform.LayerIdentifierSelf = (extend ? LayerUtils.InGamePinPopup : LayerUtils.Inherit);
		}

		public void Bind(ref CulturalOsmosisEventInfo osmosisEventInfo)
		{
			culturalOsmosisEventInfo = osmosisEventInfo;
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(osmosisEventInfo.EventType);
			// If a civic definition exists under the item name, the picto shows the civic's
			// international or local scope. Otherwise it uses the event type's mapper image, or a
			// white texture when the type has no mapper.
			CivicDefinition value = Databases.GetDatabase<CivicDefinition>(false).GetValue(osmosisEventInfo.ItemName);
			if (value != null)
			{
				openTogglePicto.Texture = (value.IsInternational ? Utils.DataUtils.UIMappers.CivicsScopeInternational.GetImage(Helpers.DataUtils.ImageSize.Picto) : Utils.DataUtils.UIMappers.CivicsScopeLocal.GetImage(Helpers.DataUtils.ImageSize.Picto));
			}
			else
			{
				openTogglePicto.Texture = enumUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.White;
			}
			culturalOsmosisEventTypeTitle.Text = (enumUIMapper?.Title ?? string.Empty);
			// The empire name is resolved only for a non-negative proposing index, and the item
			// title only for a non-empty item name. Otherwise each stays null and is passed to the
			// localized tooltip as null.
			string proposingEmpireName = (culturalOsmosisEventInfo.ProposingEmpireIndex >= 0) ? Utils.GameUtils.GetEmpireName(culturalOsmosisEventInfo.ProposingEmpireIndex, EmpireColor.Secondary, false, false) : null;
			string itemTitle = (!StaticString.IsNullOrEmpty(culturalOsmosisEventInfo.ItemName)) ? Utils.DataUtils.GetLocalizedTitle(culturalOsmosisEventInfo.ItemName) : null;
			// The technology button shows only for tech sales and the civics button only for
			// civics shakedowns, so a tech trade shows neither.
			openTechnologyScreenButton.UITransform.VisibleSelf = (osmosisEventInfo.EventType == CulturalOsmosisEventInfo.Type.TechSale);
			openCivicsScreenButton.UITransform.VisibleSelf = (osmosisEventInfo.EventType == CulturalOsmosisEventInfo.Type.ProposeCivicsShakedown);
			salePanel.Bind(ref osmosisEventInfo);
			switch (osmosisEventInfo.EventType)
			{
			case CulturalOsmosisEventInfo.Type.TechTrade:
				openToggleTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisPanelToggleDescriptionTechnology", culturalOsmosisEventInfo.DiscardScienceBoost.Format(), true);
				break;
			case CulturalOsmosisEventInfo.Type.TechSale:
				openToggleTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisPanelToggleDescriptionTechnologySale", itemTitle, proposingEmpireName, false, false);
				break;
			case CulturalOsmosisEventInfo.Type.ProposeCivicsShakedown:
				openToggleTooltip.Message = Utils.TextUtils.Localize("%CulturalOsmosisPanelToggleCivicsShakedownDescription", itemTitle, proposingEmpireName, false, false);
				break;
			// An unknown event type only logs an error, and the tooltip keeps whatever message it
			// had before.
			default:
				Diagnostics.LogError($"Invalid Osmosis EventType '{osmosisEventInfo.EventType}'");
				break;
			}
		}

		public void Unbind()
		{
			// Only the pool index is reset. The index alone marks the panel as unbound, and the
			// other copied fields stay in place.
			culturalOsmosisEventInfo.PoolAllocationIndex = -1;
			salePanel.Unbind();
		}

		/// <summary>
		/// Child controls are loaded before base.Load and handlers are attached after it. Unload
		/// removes the same four handlers, so repeated load cycles don't stack subscriptions.
		/// </summary>
		protected override void Load()
		{
			openToggle.LoadIfNecessary();
			openTechnologyScreenButton.LoadIfNecessary();
			openCivicsScreenButton.LoadIfNecessary();
			closeButton.LoadIfNecessary();
			base.Load();
			openToggle.Switch += OpenToggle_Switch;
			openTechnologyScreenButton.LeftClick += OpenTechnologyScreenButton_LeftClick;
			openCivicsScreenButton.LeftClick += OpenCivicsScreenButton_LeftClick;
			closeButton.LeftClick += CloseButton_LeftClick;
			additionalTagsListeners.Reload();
		}

		protected override void Unload()
		{
			openToggle.Switch -= OpenToggle_Switch;
			openTechnologyScreenButton.LeftClick -= OpenTechnologyScreenButton_LeftClick;
			openCivicsScreenButton.LeftClick -= OpenCivicsScreenButton_LeftClick;
			closeButton.LeftClick -= CloseButton_LeftClick;
			additionalTagsListeners.Unload();
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			if (Loaded)
			{
				additionalTagsListeners.Reload();
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Every show starts collapsed, instantly, whatever state the panel was left in.
			Extend(extend: false, instant: true);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// The sale panel is hidden with the caller's instant flag before the collapse.
			salePanel.Hide(instant);
			Extend(extend: false, instant);
		}

		/// <summary>
		/// Each update the panel takes the header's width. It also places the sale panel's top just
		/// under the header, overlapping it by headerFakeShapeMargin. For example, a 40-high header
		/// with the default margin of 5 gives a top offset of 35.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			UITransform.Width = headerShowable.UITransform.Width;
			salePanel.UITransform.TopAnchor = salePanel.UITransform.TopAnchor.SetOffset(headerShowable.UITransform.Height - headerFakeShapeMargin);
		}

		private void OpenToggle_Switch(IUIToggle source, bool value)
		{
			if (culturalOsmosisEventInfo.PoolAllocationIndex < 0)
			{
				Diagnostics.LogError($"[HGQC-7567] Clicking the OpenToggle while the Appendix is unbound (Appendix Visibility = {base.Visibility})");
				return;
			}
			// The switched value is ignored and each valid type expands the panel. Collapsing
			// happens through the close button or the screen buttons.
			switch (culturalOsmosisEventInfo.EventType)
			{
			case CulturalOsmosisEventInfo.Type.TechTrade:
			case CulturalOsmosisEventInfo.Type.TechSale:
			case CulturalOsmosisEventInfo.Type.ProposeCivicsShakedown:
				Extend(extend: true);
				// The tutorial controller receives the toggle's stamp on expand; the close button
				// sends the same notification.
				Presentation.PresentationTutorialController.NotifyCulturalOsmosisAppendixToggle(ref openToggle.Stamp);
				break;
			default:
				Diagnostics.LogError("Invalid Osmosis EventType '{0}'", culturalOsmosisEventInfo.EventType);
				break;
			}
		}

		private void OpenTechnologyScreenButton_LeftClick(IUIButton button)
		{
			// Opens the technology screen so it moves to the bound item on show, then collapses
			// the appendix.
			TechnologyScreen window = WindowsUtils.GetWindow<TechnologyScreen>();
			window.SetNextTechnologyToMoveOnShow(culturalOsmosisEventInfo.ItemName);
			WindowsUtils.ShowWindow(window, false);
			Extend(extend: false);
		}

		private void OpenCivicsScreenButton_LeftClick(IUIButton button)
		{
			// Opens the civics screen on the bound item, then collapses the appendix.
			CivicsScreen window = WindowsUtils.GetWindow<CivicsScreen>();
			window.OpenCivicsOnShow(culturalOsmosisEventInfo.ItemName);
			WindowsUtils.ShowWindow(window, false);
			Extend(extend: false);
		}

		private void CloseButton_LeftClick(IUIButton button)
		{
			Extend(extend: false);
			Presentation.PresentationTutorialController.NotifyCulturalOsmosisAppendixToggle(ref openToggle.Stamp);
		}
	}
}
