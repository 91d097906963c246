/*
 * Fills an intrusive window with the current empire's faction and era, taking every lookup from
 * the current empire info. Load loads the two buttons, then the base, then subscribes their click
 * handlers, and Unload detaches them before unloading the base. Bind derives the faction and era
 * definitions from the empire index. It then fills the city-creation section, the description and
 * the artwork, and binds the era-star item whose gameplay orientation matches the faction's.
 * Unbind releases the tooltip and the era-star item that Bind filled.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Translations;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace Cyrotor.Mercury.UI
{
	public class FactionEvolutionImmersiveWindow : IntrusiveWindow
	{
		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UITransform eraStarGroup;

		[SerializeField]
		private EmpireScreen_EraStarItem eraStarAffinityItem;

		[SerializeField]
		private UIButton goToEmpireScreenButton;

		[SerializeField]
		private UIButton closeButton;

		[Header("City Creation")]
		[SerializeField]
		private UITransform cityCreationGroup;

		[SerializeField]
		private UILabel cityCreationDescription;

		[SerializeField]
		private ConstructibleItemPortrait cityCreationPortrait;

		[SerializeField]
		private UITooltip cityCreationTooltip;

		/// <summary>
		/// Created once and reused: each city-creation bind refreshes it with the current
		/// constructible before handing it to the tooltip.
		/// </summary>
		private ConstructibleItemTooltipTarget cityCreationTooltipTarget = new ConstructibleItemTooltipTarget();

		/// <summary>
		/// Key for both the constructible definition and its UI mapper in the city-creation
		/// section.
		/// </summary>
		private static readonly StaticString InstantiateExtensionCityCampCenter = new StaticString("Instantiate_Extension_Camp_CityCenter");

		protected override void Load()
		{
			((UIBehaviour)goToEmpireScreenButton).LoadIfNecessary();
			((UIBehaviour)closeButton).LoadIfNecessary();
			// The buttons are loaded first, so they are ready when their click handlers are
			// attached after the base loads.
			base.Load();
			goToEmpireScreenButton.LeftClick += GoToEmpireScreenButton_LeftClick;
			closeButton.LeftClick += CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			// Mirrors Load; without the removal, a second Load would add each handler again and a
			// click would run it twice.
			goToEmpireScreenButton.LeftClick -= GoToEmpireScreenButton_LeftClick;
			closeButton.LeftClick -= CloseButton_LeftClick;
			base.Unload();
		}

		protected override void Bind(ref IntrusiveData data)
		{
			WindowsUtils.NotificationsController.FindNotificationDataWrapper(data.Id);
			ref EmpireInfo currentEmpireInfo = ref global::Cyrotor.Mercury.UI.Utils.GameUtils.GetCurrentEmpireInfo();
			// Faction and era both come from the same empire index, so the texts describe one
			// empire.
			FactionDefinition factionDefinition = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetFactionDefinition((int)currentEmpireInfo.EmpireIndex);
			FactionUIMapper factionUIMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper<FactionUIMapper>(((OdinDatatableElement)factionDefinition).Name);
			EraDefinition eraDefinitionFromEmpireIndex = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetEraDefinitionFromEmpireIndex((int)currentEmpireInfo.EmpireIndex);
			BindCityCreation(eraDefinitionFromEmpireIndex);
			EraUIMapper eraUIMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper<EraUIMapper>(((DatatableElement)eraDefinitionFromEmpireIndex).Name);
			// When a UI mapper is missing, the faction or era appears as error text of its
			// definition name instead of a localized title; the artwork likewise falls back to
			// UITexture.None, and the image is disabled when no texture is defined.
			description.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%FactionEvolutionImmersiveWindowDescription", (UnityEngine.Object)factionUIMapper != (UnityEngine.Object)null ? global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize(((UIMapper)factionUIMapper).Title, false) : global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText(((OdinDatatableElement)factionDefinition).Name.ToString()), (UnityEngine.Object)eraUIMapper != (UnityEngine.Object)null ? global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize(eraUIMapper.EraFullName, false) : global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText(((DatatableElement)eraDefinitionFromEmpireIndex).Name.ToString()), false, false);
			((UIAbstractImage)artwork).Texture = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(((OdinDatatableElement)factionDefinition).Name)?.GetImage(DataUtils.ImageSize.Tooltip) ?? UITexture.None;
			((UnityEngine.Behaviour)artwork).enabled = ((UIAbstractImage)artwork).TextureRef.IsDefined;
			GameplayOrientation gameplayOrientation = factionDefinition.GameplayOrientation;
			int eraStarCount = currentEmpireInfo.EraStarInfo.Length;
			// Linear search over the empire's era stars; break stops at the first star with the
			// faction's orientation, so later matches never rebind the item.
			for (int i = 0; i < eraStarCount; i++)
			{
				// A ref to the array element, so the item binds the stored entry rather than a
				// copy.
				ref EraStarInfo eraStarInfo = ref currentEmpireInfo.EraStarInfo.Data[i];
				if (eraStarInfo.GameplayOrientation == gameplayOrientation)
				{
					eraStarAffinityItem.Bind(ref eraStarInfo);
					break;
				}
			}
			// The star group is shown only when the item ended up with a definition name.
			eraStarGroup.VisibleSelf = !StaticString.IsNullOrEmpty(eraStarAffinityItem.EraStarDefinitionName);
		}

		protected override void Unbind()
		{
			// Only the tooltip and the era-star item are released here; the other widgets are
			// overwritten on the next Bind.
			cityCreationTooltip.Unbind(true);
			eraStarAffinityItem.Unbind();
		}

		private void BindCityCreation(EraDefinition eraDefinition)
		{
			// The section applies only to era index 1; for any other index the short-circuit skips
			// the constructible lookup and the group is hidden. Example: era 1 with the definition
			// found shows the section, and era 1 without it logs a warning and hides it.
			bool showCityCreation = eraDefinition.EraIndex == 1;
			ConstructibleDefinition constructibleDefinition = null;
			if (showCityCreation && !global::Cyrotor.Mercury.UI.Utils.GameUtils.TryGetConstructibleDefinition(InstantiateExtensionCityCampCenter, ref constructibleDefinition))
			{
				Diagnostics.LogWarning($"Constructible '{InstantiateExtensionCityCampCenter}' not longer exists. I therefore, no longer know how to explain how City can be built...");
				showCityCreation = false;
			}
			((UIComponent)cityCreationGroup).UITransform.VisibleSelf = showCityCreation;
			if (showCityCreation)
			{
				// The mapper may be null, in which case the portrait gets UITexture.None and the
				// description shows error text of the constructible name.
				UIMapper uIMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(InstantiateExtensionCityCampCenter);
				((UIComponent)cityCreationGroup).UITransform.VisibleSelf = eraDefinition.EraIndex == 1;
				cityCreationPortrait.Refresh(constructibleDefinition);
				cityCreationPortrait.ConstructibleTexture = (UnityEngine.Object)uIMapper != (UnityEngine.Object)null ? uIMapper.GetImage(DataUtils.ImageSize.Small) : UITexture.None;
				cityCreationTooltipTarget.Refresh(constructibleDefinition);
				// The target is refreshed first, so the tooltip binds to the current definition.
				cityCreationTooltip.Bind(TooltipUtils.Constructible, (object)cityCreationTooltipTarget, (object)null);
				cityCreationDescription.Text = global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize("%FactionEvolutionImmersiveWindowCityCreationDescription", (UnityEngine.Object)uIMapper != (UnityEngine.Object)null ? global::Cyrotor.Mercury.UI.Utils.TextUtils.Localize(uIMapper.Title, false) : global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText(InstantiateExtensionCityCampCenter.ToString()), false);
			}
		}

		private void GoToEmpireScreenButton_LeftClick(IUIButton source)
		{
			EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
			// Set before showing so the empire screen opens on the current faction; this handler
			// leaves this window open.
			window.NextOpenMethod = EmpireScreen.OpenMethod.CurrentFaction;
			WindowsUtils.ShowWindow((UIWindow)window, false);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			RequestClosure();
		}
	}
}
