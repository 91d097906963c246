/*
 * Drives one row of the mods list: the title, artwork and type tag through the companion, the
 * author line, the tags, an expandable panel with version, homepage and description, and a
 * selection toggle with a tooltip. Bind sets the row's module identity and shows it. Refresh
 * rewrites the parts that change on each list refresh, and Unbind hides the row and clears its
 * identity so it can return to a pool. Toggle switches, animator events and homepage clicks reach
 * the owner through IClient. A static StringBuilder is shared by every row for building tooltips.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ModdingMenu_AllModsList_Item : UIComponent
	{
		#region Fields

		[Header("Basics")]
		[SerializeField] private ModdingMenu_ItemCompagnon compagnon = null;
		[SerializeField] private UILabel creator = null;
		[SerializeField] private UITransform tagsGroup = null;
		[SerializeField] private UILabel tagSample = null;

		[Header("Expanded")]
		[SerializeField] private UILabel versionLabel = null;
		[SerializeField] private UILabel homepageLabel = null;
		/// <summary>
		/// Cached by RefreshExpansion so the click handler opens the homepage from the latest
		/// refresh.
		/// </summary>
		private string homepageUrl = null;
		[SerializeField] private UIButton homepageButton = null;
		[SerializeField] private UILabel descriptionLabel = null;

		[Header("Interactions")]
		[SerializeField] private UIToggle expandToggle = null;
		[SerializeField] private UIAnimatorComponent expandAnimator = null;
		[SerializeField] private UIToggle selectionToggle = null;
		[SerializeField] private UITooltip selectionToggleTooltip = null;

		/// <summary>
		/// Tag labels found under tagsGroup, reused across refreshes; the list only grows, and
		/// extra labels are hidden.
		/// </summary>
		private List<UILabel> allTagItems = new List<UILabel>();
		/// <summary>
		/// Key the list matches rows by across refreshes; Empty while unbound.
		/// </summary>
		private StaticString runtimeModuleInfoName = StaticString.Empty;
		private IClient client = null;

		/// <summary>
		/// Shared by every row and cleared before each use in Refresh.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		#endregion

		#region Properties

		public StaticString RuntimeModuleInfoName => this.runtimeModuleInfoName;

		#endregion

		#region Methods (exposed)

		public void Bind(ref ModdingMenu.ModuleInfo moduleInfo, IClient client)
		{
			this.client = client;
			Framework.Runtime.RuntimeModuleInfo runtimeModuleInfo = moduleInfo.RuntimeModuleInfo;
			Framework.Runtime.RuntimeModule runtimeModule = runtimeModuleInfo.RuntimeModule;

			this.compagnon.Bind(ref moduleInfo);

			// An empty or null author leaves the label blank; otherwise the localized title gets
			// the author as a keyword parameter, with "Created by {0}" as the fallback format.
			this.creator.Text = !string.IsNullOrEmpty(runtimeModule.Author) ? Mercury.UI.Utils.TextUtils.StartLocalize("%ModdingMenu_Item_AuthorTitle", modifiers: UILocalizationService.Modifiers.Upper)
				.AddParam(runtimeModule.Author, keyword: true)
				.Translate("Created by {0}") : string.Empty;

			this.UITransform.VisibleSelf = true;
			this.runtimeModuleInfoName = runtimeModuleInfo.Name;
        }

		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.UnbindTags();
			this.compagnon.Unbind();

            this.runtimeModuleInfoName = StaticString.Empty;
			this.client = null;
		}

		public void Refresh(ref ModdingMenu.ModuleInfo moduleInfo)
        {
            this.RefreshBasics(ref moduleInfo);
			this.RefreshExpansion(ref moduleInfo);

			// A negative loading index means the module is not in the load order; 0 or more means
			// it is selected.
			bool isSelected = moduleInfo.LoadingIndex >= 0;
            this.selectionToggle.State = isSelected;
			
			stringBuilder.Clear();
			stringBuilder.Append(Utils.TextUtils.Localize(isSelected ? "%ModdingMenuAllModItemSelectionToggleOn" : "%ModdingMenuAllModItemSelectionToggleOff", false));
			// Failure text is appended after the on/off text in the same builder, so the tooltip
			// shows both.
			moduleInfo.Failures.GenerateFailures().Translate(stringBuilder, true);
			this.selectionToggleTooltip.Message = stringBuilder.ToString();

            // Any failure flag makes the toggle non-interactive, so a failing module can't be
            // selected from here.
            this.selectionToggle.UITransform.InteractiveSelf = moduleInfo.Failures == UIModdingFailureFlags.None;
        }

		/// <summary>
		/// The instant path snaps the animator to its end ratio (1 expanded, 0 collapsed) and fires
		/// start, tick and completed in sequence, so the client ends in the same state as after a
		/// full animation; the animated path plays the animator reversed to collapse.
		/// </summary>
		public void SetExpand(bool value, bool instant)
        {
			this.expandToggle.State = value;

			if (instant)
            {
				this.expandAnimator.ResetAtRatio(value ? 1f : 0f, true);
				this.client.OnExpandStarted(this, value);
				this.client.OnExpandTick(this);
				this.client.OnExpandCompleted(this);
            }
			else
            {
				this.expandAnimator.IsReversed = !value;
				this.expandAnimator.Play();
            }
		}

		#endregion

		#region Methods (internal)

		/// <summary>
		/// Child controls are loaded before base.Load and handlers subscribed after it; Unload
		/// removes the same five handlers.
		/// </summary>
		protected override void Load()
		{
			this.selectionToggle.LoadIfNecessary();
			this.expandToggle.LoadIfNecessary();
			this.expandAnimator.LoadIfNecessary();
			this.homepageButton.LoadIfNecessary();

			base.Load();

			this.selectionToggle.Switch += this.SelectionToggle_Switch;
			this.expandToggle.Switch += this.ExpandToggle_Switch;
			this.homepageButton.LeftClick += this.HomepageButton_LeftClick;
			this.expandAnimator.Tick += this.ExpandAnimator_Tick;
			this.expandAnimator.InProgressChange += this.ExpandAnimator_InProgressChange;
        }

        protected override void Unload()
        {
			this.expandToggle.Switch -= this.ExpandToggle_Switch;
			this.selectionToggle.Switch -= this.SelectionToggle_Switch;
			this.homepageButton.LeftClick -= this.HomepageButton_LeftClick;
			this.expandAnimator.Tick -= this.ExpandAnimator_Tick;
			this.expandAnimator.InProgressChange -= this.ExpandAnimator_InProgressChange;
			
			base.Unload();
        }

		/// <summary>
		/// Example: tags ["a","","b"] with one pooled label reserves three, puts "a" on label 0 and
		/// "b" on label 1, and hides label 2, because empty names use up no label; null tags count
		/// as zero and hide every label.
		/// </summary>
		private void RebindTags(string[] tags)
        {
			int tagsPoolCount = this.allTagItems.Count;
			int tagsCount = tags != null ? tags.Length : 0;
			
			// Reserve enough tags
			if (tagsCount > tagsPoolCount)
            {
				this.tagsGroup.ReserveChildren(tagsCount, this.tagSample.transform, "Item");
				// The list is refetched from the group's children so it includes the labels just
				// reserved.
				this.tagsGroup.GetComponentsInChildren(this.allTagItems);

				tagsPoolCount = this.allTagItems.Count;
			}

			// Apply new tags
			int poolIndex = 0;

			for (int i = 0; i < tagsCount; ++i)
            {
				string tagName = tags[i];

				if (string.IsNullOrEmpty(tagName))
					continue;

                UILabel item = this.allTagItems[poolIndex++];
				item.Text = tagName;
				item.UITransform.VisibleSelf = true;
			}

			// Hide unused tags
			for (; poolIndex < tagsPoolCount; ++poolIndex)
            {
				this.allTagItems[poolIndex].UITransform.VisibleSelf = false;
			}
		}

        private void UnbindTags()
        {
			for (int i = 0, l = this.allTagItems.Count; i < l; ++i)
            {
				this.allTagItems[i].UITransform.VisibleSelf = false;
			}
        }

        private void RefreshBasics(ref ModdingMenu.ModuleInfo moduleInfo)
        {
			this.compagnon.Refresh(ref moduleInfo);
			this.RebindTags(moduleInfo.RuntimeModuleTags);
        }

		private void RefreshExpansion(ref ModdingMenu.ModuleInfo moduleInfo)
        {
			Framework.Runtime.RuntimeModule runtimeModule = moduleInfo.RuntimeModuleInfo.RuntimeModule;

			this.versionLabel.Text = runtimeModule.Version.ToString();
			// An empty description shows a localization key in place of notes.
			this.descriptionLabel.Text = !string.IsNullOrEmpty(runtimeModule.Description) ? runtimeModule.Description : "%ModdingMenuAllModItemNotesNone";

			this.homepageUrl = runtimeModule.Homepage;

			// With no homepage the button is made non-interactive, so the click handler isn't
			// reached with an empty URL.
			if (!string.IsNullOrEmpty(this.homepageUrl))
            {
				this.homepageLabel.Text = this.homepageUrl;
				this.homepageButton.UITransform.InteractiveSelf = true;
            }
			else
            {
				this.homepageLabel.Text = "%ModdingMenuAllModItemHomepageNone";
				this.homepageButton.UITransform.InteractiveSelf = false;
            }
		}
        #endregion

        #region Methods (logic)

        private void SelectionToggle_Switch(IUIToggle source, bool state)
        {
			this.client.OnSelected(this, state);
        }

		/// <summary>
		/// The client is told before the animation starts so it already tracks this row when the
		/// first tick arrives.
		/// </summary>
		private void ExpandToggle_Switch(IUIToggle source, bool state)
		{
			this.client.OnExpandStarted(this, state);
			this.SetExpand(state, false);
		}

		private void ExpandAnimator_Tick(UIAnimatorComponent source, float ratio)
		{
			this.client.OnExpandTick(this);
		}

		private void ExpandAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
		{
			// Completion is reported once the animator leaves its in-progress state.
			if (!inProgress)
			{
				this.client.OnExpandCompleted(this);
			}
		}

        private void HomepageButton_LeftClick(IUIButton source)
        {
			Application.OpenURL(this.homepageUrl);
        }

        #endregion

        #region Interfaces

        /// <summary>
        /// Callbacks a row raises to its owning list: expansion start, each animation tick,
        /// expansion end, and selection changes.
        /// </summary>
        public interface IClient
		{
			void OnExpandStarted(ModdingMenu_AllModsList_Item item, bool expanded);
			void OnExpandTick(ModdingMenu_AllModsList_Item item);
			void OnExpandCompleted(ModdingMenu_AllModsList_Item item);
			void OnSelected(ModdingMenu_AllModsList_Item item, bool value);
		}

		#endregion
	}
}
