/*
 * Shows one selectable wonder card in a list. Bind caches the definition name and era index, fills
 * the title, artwork and picto from the UI mapper or the raw name, and binds a tooltip for the
 * local empire. Refresh then sets the lock overlay and style tags from the availability flags and
 * the claiming empire. Load subscribes to the toggle's Switch and re-raises it as this item's
 * Switch event with the cached definition name, and Unload removes the subscription. Items sort by
 * era, highest first, then by definition name.
 */
using Cyrotor.Mercury.UI.Helpers;
#region

using System;
	using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ArtificialWondersWindow_WonderItem : UIComponent, IComparable<ArtificialWondersWindow_WonderItem>
	{

		#region DataCache Type Definition

		/// <summary>
		/// Copied from the info at bind time, so sorting and toggle events don't need the info
		/// again. Unbind resets it to default.
		/// </summary>
		public struct DataCache
		{

			#region Constructors

			public DataCache(ref ArtificialWonderInfo info)
			{
				this.DefinitionName = info.Definition.Name;
				this.EraIndex = info.Definition.EraPrerequisite.EraIndex;
			}

			#endregion

			#region Fields

			public readonly StaticString DefinitionName;

			public readonly int EraIndex;

			#endregion

		}

		#endregion

					#region Fields

		[NonSerialized]
		public DataCache Cache;

#pragma warning disable 0649

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UISquircleImage artwork;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UITransform lockedGroup;

		[SerializeField]
		private UITransform lockedBlurGroup;

		[SerializeField]
		private UIImage lockedByPicto;

		[SerializeField]
		private UIImage lockedPicto;

		[SerializeField]
		private UILabel lockedByLabel;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

#pragma warning restore 0649

		#endregion

		#region Attributes

			private ConstructibleItemTooltipTarget tooltipTarget = new ConstructibleItemTooltipTarget();

		#endregion

		#region Functions

		public void Bind(ref ArtificialWonderInfo artificialWonderInfo)
		{
			this.Cache = new DataCache(ref artificialWonderInfo);

			UIMapper mapper = Utils.DataUtils.GetUIMapper(artificialWonderInfo.Definition.Name);
			if (mapper != null)
			{
				this.title.Text             = mapper.Title;
				this.artwork.Texture        = mapper.GetImage(Helpers.DataUtils.ImageSize.ArtificialWonderCard);
				// The assets are requested right after assignment; the fallback branch assigns
				// none.
				this.artwork.TextureRef.RequestAsset();
				this.picto.Texture          = mapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
				this.picto.TextureRef.RequestAsset();
				this.picto.Color            = mapper.Color;
			}
			else
			{
				this.title.Text             = artificialWonderInfo.Definition.Name.ToString();
				this.artwork.Texture        = UITexture.None;
				this.picto.Texture          = UITexture.None;
				this.picto.Color            = Color.white;
			}
			this.artwork.enabled = this.artwork.TextureRef.IsDefined;
			this.picto.enabled = this.picto.TextureRef.IsDefined;

						// The tooltip target is refreshed for the local empire before it is bound,
						// and cleared again in Unbind.
						this.tooltipTarget.Refresh(artificialWonderInfo.Definition.Name, (int)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			this.tooltip.Bind(tooltipTarget);

			this.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.tooltip.Unbind(true);
			this.tooltipTarget.Clear();
			this.Cache = default(DataCache);
		}

		/// <summary>
		/// Locked means any failure flag other than Satisfied, and a non-negative claimer index
		/// means another empire claimed the wonder. Example: failure flags set with claimer index 2
		/// shows that empire's icon, color and name in place of the lock picto and blur.
		/// </summary>
		public void Refresh(ref ArtificialWonderInfo artificialWonderInfo)
		{
			bool locked = artificialWonderInfo.FailureFlags != ArtificialWonderAvailabilityFailureFlags.Satisfied;
			bool lockedByOther = artificialWonderInfo.ClaimerEmpireIndex >= 0;

			this.lockedGroup.VisibleSelf = locked;
			if (locked)
			{
				this.lockedByPicto.UITransform.VisibleSelf = lockedByOther;
				this.lockedByLabel.UITransform.VisibleSelf = lockedByOther;

				this.lockedPicto.UITransform.VisibleSelf = !lockedByOther;
				this.lockedBlurGroup.VisibleSelf = !lockedByOther;

				if (lockedByOther)
				{
					this.lockedByPicto.Texture = GameUtils.GetEmpireIcon(artificialWonderInfo.ClaimerEmpireIndex);
					this.lockedByPicto.Color = GameUtils.GetEmpireColor(artificialWonderInfo.ClaimerEmpireIndex);
					this.lockedByLabel.Text = TextUtils.Localize("%ArtificialWonderCardAlreadyClaimedFormat",
						GameUtils.GetEmpireName(artificialWonderInfo.ClaimerEmpireIndex).ToString());
				}
			}

			// Tags are rebuilt on each refresh. LockedByThem is added whenever a claimer exists,
			// even if the flags are Satisfied. Locked needs failure flags and no claimer, so at
			// most one tag is applied.
			this.styleTagsListeners.ClearTags(false, false);
			if (lockedByOther)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.LockedByThem);
			}
			else if (locked)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked);
			}
			this.styleTagsListeners.ApplyTags(false);
		}

		public void SetState(bool state)
		{
			this.toggle.State = state;
		}

		#endregion

		#region IComparable implementation

		/// <summary>
		/// Negating the era comparison puts higher era indices first, and ties fall back to the
		/// definition name. Example: eras 3 and 1 give -(1) = -1, so the era-3 item sorts before
		/// the era-1 item.
		/// </summary>
		int IComparable<ArtificialWondersWindow_WonderItem>.CompareTo(ArtificialWondersWindow_WonderItem other)
		{
			int result = -this.Cache.EraIndex.CompareTo(other.Cache.EraIndex);
			if (result != 0)
			{
				return result;
			}

			return this.Cache.DefinitionName.CompareTo(other.Cache.DefinitionName);
		}

		#endregion

		#region UIComponent implementation

		/// <summary>
		/// The toggle is loaded before the base load, and the handler is attached last; Unload
		/// undoes these steps in reverse order.
		/// </summary>
		protected override void Load()
		{
			this.toggle.LoadIfNecessary();

			base.Load();

			this.styleTagsListeners.Reload();

			this.toggle.Switch += this.Toggle_Switch;
		}

		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			this.styleTagsListeners.Unload();

			base.Unload();
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Forwards the toggle change with the cached name, which is the default value after
		/// Unbind.
		/// </summary>
		private void Toggle_Switch(IUIToggle source, bool state)
		{
			this.Switch?.Invoke(this.Cache.DefinitionName, state);
		}

		/// <summary>
		/// Raised with the definition name and the new toggle state. The invoke is null-checked, so
		/// having no subscribers is allowed.
		/// </summary>
		public event System.Action<StaticString, bool> Switch;

		#endregion

	}

}
