/*
 * Renders one DLC row and forwards its user actions to an owner. Bind copies the DLC's name,
 * identifier, number and store link, then fills the title, notes and images from the DLC's UI
 * mapper, falling back to the raw name and an error note. Refresh, called after Bind and on later
 * refreshes, sets the style tags, the optional activate toggle with its tooltip, and the store
 * link. Expand, activate and store clicks go to Client, while the expandable section's animated
 * height follows the content group's size.
 */
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Presents a DLC way stuff.
	/// </summary>
	public class DownloadableContentList_Item : UIComponent
	{
		/// <summary>
		/// Observes the object owning a particular DLC item.
		/// </summary>
		public interface IClient
		{
			/// <summary>
			/// Called when the DLC want to open its store page.
			/// </summary>
			void OpenPurchaseOverlay(DownloadableContentList_Item item);
			/// <summary>
			/// Called when the DLC wants to extand or shrink.
			/// </summary>
			void ExpandRequested (DownloadableContentList_Item item, bool expand);
			/// <summary>
			/// Called when the user indicates a wish to (de)activate the DLC.
			/// </summary>
			void ActivationRequested (DownloadableContentList_Item item, bool activate);
		}

		/// <summary>
		/// Style tags set by Refresh: Activable when there are no failures, and Activated when the
		/// DLC is available.
		/// </summary>
		private static readonly StaticString ActivatedTag = new StaticString("Activated");
		private static readonly StaticString ActivableTag = new StaticString("Activable");

		/// <summary>
		/// The client that handles interaction with this DLC item.
		/// </summary>
		[System.NonSerialized]
		public IClient Client;

		[SerializeField]
		private UISquircleImage artwork = null;
		[SerializeField]
		private UIImage picto = null;
		[SerializeField]
		private UILabel title = null;
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;
		/// <summary>
		/// When this toggle is assigned, Refresh also writes to activateToggleTooltip.
		/// </summary>
		[SerializeField]
		[Tooltip("Optional")]
		private UIToggle activateToggle = null;
		[SerializeField]
		[Tooltip("Optional")]
		private UITooltip activateToggleTooltip = null;

		[Header("Advanced")]

		[SerializeField]
		private UITransform contentGroup = null;
		[SerializeField]
		private UILabel notes = null;
		[SerializeField]
		private UIToggle expandNotesToggle = null;
		[SerializeField]
		private UIShowable expandShowable = null;
		[SerializeField]
		private UIToggle expandToggle = null;

		[SerializeField]
		private UIImage goToStorePageGroup = null;
		[SerializeField]
		private UIButton goToStorePageButton = null;

		public StaticString DownloadableContentName
		{
			get => this.downloadableContentName;
		}
		public DownloadableContentIdentifier DownloadableContentIdentifier
		{
			get => this.downloadableContentIdentifier;
		}
		public int DownloadableContentNumber
		{
			get => this.downloadableContentNumber;
		}

		private StaticString downloadableContentName = StaticString.Empty;
		private DownloadableContentIdentifier downloadableContentIdentifier = DownloadableContentIdentifier.Zero;
		private int downloadableContentNumber = -1;
		private string downloadableContentStoreURL = string.Empty;

		public void Bind (Cyrotor.Mercury.DigitalDistribution.DownloadableContent downloadableContent)
		{
			this.downloadableContentName = downloadableContent.Name;
			this.downloadableContentIdentifier = downloadableContent.DownloadableContentIdentifier;
			this.downloadableContentNumber = downloadableContent.Number;
			this.downloadableContentStoreURL = downloadableContent.StoreUrl;

			// Store link visibility is set here and again in Refresh, so reused items that are not
			// rebound still follow the DLC's current state.
			this.RefreshGoToStoreGroup(downloadableContent);

			// The mapper is looked up by DLC name; without one, the row still shows, with the name
			// as its title, an error note and no images.
			var UIMapper = Utils.DataUtils.GetUIMapper(downloadableContent.Name);
			if (UIMapper != null)
			{
				this.title.Text = UIMapper.Title;
				this.notes.Text = UIMapper.Description;

				this.artwork.Texture = UIMapper.GetImage(DataUtils.ImageSize.Medium);
				this.picto.Texture = UIMapper.GetImage(DataUtils.ImageSize.Picto);
			}
			else
			{
				this.title.Text = downloadableContent.Name.ToString();
				this.notes.Text = Utils.TextUtils.ErrorText(string.Format(
					"Missing UIMapper '{0}'", downloadableContent.Name
					));

				this.artwork.Texture = UITexture.None;
				this.picto.Texture = UITexture.None;
			}

			// The notes toggle is hidden and forced on, so RefreshExpandNotes applies its
			// state-true branch: the read-less label and MaximumLines set to -1.
			this.expandNotesToggle.UITransform.VisibleSelf = false;
			this.expandNotesToggle.State = true;
			this.RefreshExpandNotes();
		}

		public void Unbind ()
		{
			this.downloadableContentName = StaticString.Empty;
			this.downloadableContentIdentifier = DownloadableContentIdentifier.Zero;
			this.downloadableContentNumber = -1;
			this.downloadableContentStoreURL = string.Empty;
		}

		/// <summary>
		/// Sets the expand toggle and the showable together so they stay in step; instant is passed
		/// on to the showable's visibility update.
		/// </summary>
		public void SetExpand (bool isExpanded, bool instant)
		{
			this.expandToggle.State = isExpanded;
			this.expandShowable.UpdateVisibility(isExpanded, instant);
		}

		public void Refresh (bool isActivated, UIDownloadableContentFailures activableFailures, Cyrotor.Mercury.DigitalDistribution.DownloadableContent downloadableContent)
		{
			// Any failure flag at all makes the DLC not activable.
			bool activable = (activableFailures == default);

			// Tags are cleared before being re-added, so a flag lost since the last refresh also
			// loses its tag; ApplyTags commits them once.
			this.styleTagsListeners.ClearTags(false, false);
			if (activable)
			{
				this.styleTagsListeners.AddTag(ActivableTag, false, false);
			}
			if (isActivated)
			{
				this.styleTagsListeners.AddTag(ActivatedTag, false, false);
			}
			this.styleTagsListeners.ApplyTags(false);

			// Can activate //
			if (this.activateToggle != null)
			{
				const int FAILURE_FOR_HIDE_ACTIVATE_TOGGLE = (int)(UIDownloadableContentFailures.MissingDynamicActivationSupport
					| UIDownloadableContentFailures.IsDlcCreator);
				
				// MissingDynamicActivationSupport or IsDlcCreator hide the toggle; other failures,
				// such as NotInstalled, leave it visible but not interactive, with the reasons in
				// its tooltip.
				bool visibleSelf = ((int)activableFailures & FAILURE_FOR_HIDE_ACTIVATE_TOGGLE) == default;
				this.activateToggle.UITransform.VisibleSelf = visibleSelf;
				if (visibleSelf)
				{
					this.activateToggle.UITransform.InteractiveSelf = activable;
					this.activateToggle.State = isActivated;

					// The shared builder is cleared first, then receives the localized description
					// followed by the translated failure reasons.
					Utils.GameUtils.StringBuilder.Clear();
					Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize("%DownloadableContentScreenItemActivateToggleDescription", translateDynamicString: false));

					FailureUtils.GenerateFailures(activableFailures).Translate(Utils.GameUtils.StringBuilder, true);

					this.activateToggleTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
				}
			}

			this.RefreshGoToStoreGroup(downloadableContent);
		}

		/// <summary>
		/// Child components are loaded before base.Load. Afterwards the style tags are reloaded and
		/// the expand height is measured before the handlers are attached; Unload detaches them in
		/// reverse order.
		/// </summary>
		protected override void Load ()
		{
			this.expandShowable.LoadIfNecessary();
			this.notes.LoadIfNecessary();
			this.expandToggle.LoadIfNecessary();
			this.activateToggle?.LoadIfNecessary();
			this.goToStorePageButton.LoadIfNecessary();

			base.Load();

			this.styleTagsListeners.Reload();
			this.RefreshAdvancedContentHeight();

			this.contentGroup.PositionOrSizeChange += this.ContentGroup_PositionOrSizeChange;

			this.expandToggle.Switch += this.ExpandToggle_Switch;
			if (this.activateToggle != null)
			{
				this.activateToggle.Switch += this.ActivateToggle_Switch;
			}

			this.goToStorePageButton.LeftClick += this.GoToStorePageButton_LeftClick;
		}

		protected override void Unload ()
		{
			this.goToStorePageButton.LeftClick -= this.GoToStorePageButton_LeftClick;

			if (this.activateToggle != null)
			{
				this.activateToggle.Switch -= this.ActivateToggle_Switch;
			}

			this.expandToggle.Switch -= this.ExpandToggle_Switch;
			this.contentGroup.PositionOrSizeChange -= this.ContentGroup_PositionOrSizeChange;

			this.styleTagsListeners.Unload();

			base.Unload();
		}

		/// <summary>
		/// Sets the Height item's Max on the show animator and its Min on the hide animator to the
		/// content group's height; for example, content growing from 120 to 180 sets both to 180.
		/// If the section is already shown, the show animator is reset to its end so the new value
		/// applies without replaying.
		/// </summary>
		private void RefreshAdvancedContentHeight ()
		{
			float desiredContentHeight = this.contentGroup.Height;
			this.expandShowable.ShowAnimator.FindItem<float>(
				ItemIdentifiers.Height,
				this.UITransform
				).Max = desiredContentHeight;
			this.expandShowable.HideAnimator.FindItem<float>(
				ItemIdentifiers.Height,
				this.UITransform
				).Min = desiredContentHeight;

			if (this.expandShowable.Visibility == UIAbstractShowable.VisibilityState.VisibleSelf)
			{
				this.expandShowable.ShowAnimator.ResetToEnd(true);
			}
		}

		/// <summary>
		/// State true sets MaximumLines to -1 with the read-less label; false sets a two-line limit
		/// with the read-more label.
		/// </summary>
		private void RefreshExpandNotes ()
		{
			var uiLabel = this.expandNotesToggle.GetComponent<UILabel>();

			if (expandNotesToggle.State)
			{
				this.notes.MaximumLines = -1;
				uiLabel.Text = "%DownloadableContentListReadLessTitle";
			}
			else
			{
				this.notes.MaximumLines = 2;
				uiLabel.Text = "%DownloadableContentListReadMoreTitle";
			}
		}

		#region Event listening

		private void ContentGroup_PositionOrSizeChange (bool positionChanged, bool sizeChanged)
		{
			// Only size changes matter, since the height bounds depend on size alone.
			if (sizeChanged)
			{
				this.RefreshAdvancedContentHeight();
			}
		}

		/// <summary>
		/// Handlers go through Client with a null check, so an item with no owner, as after the
		/// list's UnloadItem, ignores input.
		/// </summary>
		private void ExpandToggle_Switch (IUIToggle source, bool state)
		{
			this.Client?.ExpandRequested(this, state);
		}

		private void ActivateToggle_Switch(IUIToggle source, bool state)
		{
			this.Client?.ActivationRequested(this, state);
		}

		private void GoToStorePageButton_LeftClick (IUIButton button)
		{
			this.Client?.OpenPurchaseOverlay(this);
		}

		#endregion

		private void RefreshGoToStoreGroup (Cyrotor.Mercury.DigitalDistribution.DownloadableContent downloadableContent)
		{
			// Shown only when the display flags are exactly None and the DLC is not installed.
			bool isAvailableInstore = downloadableContent.DisplayFlags == Cyrotor.Mercury.DigitalDistribution.DownloadableContentDisplayFlags.None
				&& !downloadableContent.IsInstalled;
			this.goToStorePageGroup.UITransform.VisibleSelf = isAvailableInstore;
		}
	}
}
