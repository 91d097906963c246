/*
 * Shows a resource pin's icon, wondrous marker, style tags and tooltip for one resource type of
 * the current empire. Bind records the type, fetches its UI mapper and resource definition,
 * chooses the tooltip template and sets the base style tag. Refresh rereads the resource info on
 * each call to update the icon and tooltip text, and Unbind clears all of it. Bind must come
 * before Refresh or RefreshStyleTag, because both read state it sets. The style tag listeners
 * follow the component's Load and Unload.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ResourcePinCompagnon : UIComponent
	{
		/// <summary>
		/// Tooltip data object reused across binds. Clear resets the image and definition along
		/// with the base fields.
		/// </summary>
		public class ResourcePinTooltipTarget : TitleAndDescription, IImageProvider, IResourceDefinitionProvider
		{
			public UITexture Image { get; set; }

			public ResourceDefinition ResourceDefinition { get; set; }

			public override void Clear()
			{
				base.Clear();
				Image = UITexture.None;
				ResourceDefinition = null;
			}
		}

		[SerializeField]
		private UIImage icon;

		[SerializeField]
		private UITransform wondrousPictoGroup;

		[SerializeField]
		private UITooltip tooltip;

		[NonSerialized]
		private ResourcePinTooltipTarget tooltipTarget = new ResourcePinTooltipTarget();

		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;

		private UIMapper resourceTypeUiMapper;

		private ResourceType resourceType = ResourceType.None;

		public UIMapper ResourceTypeUiMapper => resourceTypeUiMapper;

		public ResourcePinTooltipTarget TooltipTarget => tooltipTarget;

		public void Bind(ResourceType resourceType)
		{
			this.resourceType = resourceType;
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			resourceTypeUiMapper = GameUtils.Resources.GetUIMapper(this.resourceType, ref currentEmpireInfo);
			// resourceType indexes both the empire's resource info and the presentation
			// definitions, so its int value must be in range for both.
			ref ResourceInfo resourceInfo = ref currentEmpireInfo.ResourceInfo[(int)resourceType];
			tooltipTarget.ResourceDefinition = Presentation.Presentation.PresentationUIController.ResourcesDefinition[(int)resourceType];
			tooltipTarget.DebugInfo = tooltipTarget.ResourceDefinition.Name.ToString();
			// The resource tooltip template is used only once the resource is both discovered and
			// has appeared; otherwise the title and description template is used. The tooltip
			// itself is optional.
			tooltip?.Bind(resourceInfo.IsDiscovered && resourceInfo.HasAppeared ? TooltipUtils.Resource : TooltipUtils.TitleAndDescription, tooltipTarget, this);
			RefreshStyleTag(StaticString.Empty);
		}

		public void RefreshStyleTag(StaticString additionalTag)
		{
			// Any definition that is not a StrategicResourceDefinition, null included, gets the
			// Luxury tag.
			bool isStrategic = tooltipTarget.ResourceDefinition is StrategicResourceDefinition;
			styleTagListeners.ClearTags();
			// Tags are added with apply off so that the single ApplyTags call at the end applies
			// the whole set.
			styleTagListeners.AddTag(isStrategic ? StyleAdditionalTagsIdentifiers.Strategic : StyleAdditionalTagsIdentifiers.Luxury, instant: false, apply: false);
			if (!StaticString.IsNullOrEmpty(additionalTag))
			{
				// The extra tag is added with instant on, while the base tag is added with instant
				// off.
				styleTagListeners.AddTag(additionalTag, instant: true, apply: false);
			}
			styleTagListeners.ApplyTags();
		}

		public void Unbind()
		{
			tooltip?.Unbind();
			tooltipTarget.Clear();
			resourceTypeUiMapper = null;
			resourceType = ResourceType.None;
		}

		public void Refresh()
		{
			ref ResourceInfo resourceInfo = ref GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)resourceType];
			((UIAbstractImage)icon).Texture = resourceTypeUiMapper.GetImage(DataUtils.ImageSize.Picto);
			// The wondrous picto group is optional.
			if ((UnityEngine.Object)wondrousPictoGroup != (UnityEngine.Object)null)
			{
				wondrousPictoGroup.VisibleSelf = resourceInfo.IsWondrous;
			}
			tooltipTarget.Image = resourceTypeUiMapper.GetImage(DataUtils.ImageSize.Tooltip);
			tooltipTarget.Title = resourceTypeUiMapper.Title;
			tooltipTarget.Description = resourceTypeUiMapper.Description;
			// Failure text is built only once the resource has appeared; before that it is empty.
			tooltipTarget.Failures = (resourceInfo.HasAppeared ? FailureUtils.GenerateFailures(resourceInfo.ResourceFailureFlags, ref resourceInfo.ResourceUnlockInfo).Translate() : string.Empty);
		}

		protected override void Load()
		{
			base.Load();
			styleTagListeners.Reload();
		}

		protected override void Unload()
		{
			// Listeners are unloaded before the base unload, the reverse of the order in Load.
			styleTagListeners.Unload();
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Editor changes reload the listeners only while the component is loaded.
			if (base.Loaded)
			{
				styleTagListeners.Reload();
			}
		}
	}
}
