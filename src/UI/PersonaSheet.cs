/*
 * Shows the local player's persona on the profile screen: archetypes, strengths and biases in
 * reusable slot rows, plus a summed quality score and a difficulty label derived from it.
 * DoPostLoad must run first, because it binds the services and builds the slot arrays that later
 * methods read; PreUnload releases them. SetMode stores the sheet mode and toggles buttons and
 * counters. Refresh then shows either the saved persona (ShowLocalPersonaData, through
 * FillPersonaData) or the in-progress customization (ShowEditablePersonaData). The
 * isEditionPending flag is set by PersonaMenu_PersonaItemInteraction and cleared by save, revert
 * and mode changes, and it drives the save and cancel buttons and RequestLeaveMenu.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// Implements ProfileScreen.IPanel explicitly, forwarding Show, Hide and UpdateVisibility to
	/// the UIPanel base versions.
	/// </summary>
	public class PersonaSheet : UIPanel, ProfileScreen.IPanel {
		/// <summary>
		/// Raised after a customization is saved or reverted, once isEditionPending is cleared and
		/// before Dirtyfy.
		/// </summary>
		public Action OnCustomizePersonaEvent;

		/// <summary>
		/// Initial slot counts reserved by DoPostLoad. A table grows past these when a persona or
		/// customization needs more slots, and no code here shrinks it.
		/// </summary>
		private const int ARCHETYPE_SLOT_COUNT_LIMIT = 3;
		private const int STRENGTH_SLOT_COUNT_LIMIT = 2;
		private const int BIAS_SLOT_COUNT_LIMIT = 2;

		[Header("Portrait")]
		[SerializeField]
		private UIAbstractImage avatarImage;
		[SerializeField]
		private UILabel personaQualityLabel;
		[SerializeField]
		private UILabel personaQualityLabelBis;
		[SerializeField]
		private UIButton editAvatarButton;

		[Header("Buttons")]
		[SerializeField]
		private UIButton cancelChangesButton;
		[SerializeField]
		private UIButton saveChangesButton;
		[SerializeField]
		private UIButton editPersonaButton;
		[SerializeField]
		private UIButton shareButton;

		[Header("Persona Fields")]
		[SerializeField]
		private UILabel personaNameLabel;
		[SerializeField]
		private UILabel personaValueTitleLabel;
		[SerializeField]
		private UILabel personaValueLabel;
		[SerializeField]
		private UILabel archetypesValueLabel;
		[SerializeField]
		private UILabel strengthsValueLabel;
		[SerializeField]
		private UILabel biasesValueLabel;

		[Header("Items")]
		[SerializeField]
		private UITransform archetypeTable;
		[SerializeField]
		private UILabel archetypeSample;
		[SerializeField]
		private UITransform strengthTable;
		[SerializeField]
		private SelectedStrengthItem strengthSample;
		[SerializeField]
		private UITransform biasTable;
		[SerializeField]
		private SelectedBiasItem biasSample;

		/// <summary>
		/// Gathered from the table children and gathered again whenever a table is grown. Slots
		/// beyond the count in use are unbound and hidden rather than destroyed.
		/// </summary>
		private SelectedArchetypeItem[] archetypeSlots;
		private SelectedStrengthItem[] strengthSlots;
		private SelectedBiasItem[] biasSlots;

		private ICustomizePersonaService customizePersonaService;
		private IPersonaService personaService;
		private IPlayerProfileService playerProfileService;
		private ICustomPersonaeService customPersonaeService;
		/// <summary>
		/// Filled in place by TryFillLocalPersonaInfo through a ref, then read by FillPersonaData.
		/// </summary>
		private PersonaInfo personaInfo;
		/// <summary>
		/// Holds a SheetMode value as an int, written by SetMode and compared by Refresh.
		/// </summary>
		private int currentMode;
		/// <summary>
		/// True once a persona item has been changed since the last save, revert or mode change. It
		/// makes save and cancel interactive and makes RequestLeaveMenu ask before leaving.
		/// </summary>
		private bool isEditionPending;

		/// <summary>
		/// Coroutine: each yield waits until the named service is bound and stores it, in this
		/// order, before any slot table is populated.
		/// </summary>
		internal IEnumerator DoPostLoad() {
			yield return Services.DoWaitForBindService<ICustomizePersonaService>(service => customizePersonaService = service);
			yield return Services.DoWaitForBindService<IPersonaService>(service => personaService = service);
			yield return Services.DoWaitForBindService<IPlayerProfileService>(service => playerProfileService = service);
			yield return Services.DoWaitForBindService<ICustomPersonaeService>(service => customPersonaeService = service);

			// Creates the initial children from each sample. The slot arrays are read from those
			// children, so they must be gathered after this step.
			archetypeTable.ReserveChildren(ARCHETYPE_SLOT_COUNT_LIMIT, archetypeSample.transform, "ArchetypeItem");
			strengthTable.ReserveChildren(STRENGTH_SLOT_COUNT_LIMIT, strengthSample.transform, "StrengthItem");
			biasTable.ReserveChildren(BIAS_SLOT_COUNT_LIMIT, biasSample.transform, "BiasItem");
			archetypeSlots = SelectedArchetypeItem.GetSlotsFromChildren(archetypeTable);
			strengthSlots = strengthTable.GetComponentsInChildren<SelectedStrengthItem>();
			biasSlots = biasTable.GetComponentsInChildren<SelectedBiasItem>();

			// Starts read-only with nothing pending. The share button is made non-interactive and
			// its tooltip is given the failure text that explains why.
			currentMode = (int)SheetMode.Default;
			isEditionPending = false;
			shareButton.UITransform.InteractiveSelf = false;
			UITooltip tooltip = shareButton.GetTooltip();
			if (tooltip != null) {
				var shareFailures = FailureUtils.GenerateFailures(UIFailureFlags.ShareNotSupported).Translate(true);
				// A structured tooltip gets the failures in its own field; any other tooltip gets
				// them appended to its message after a blank line.
				if (tooltip.Target is TitleAndDescription tad) {
					tad.Failures = shareFailures;
				}
				else {
					tooltip.Message += "\n\n" + shareFailures;
				}
			}

			// The avatar image container and the edit-avatar button start hidden.
			avatarImage.UITransform.Parent.VisibleSelf = false;
			editAvatarButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Strength and bias slots are components with their own Unbind. Archetype slots are plain
		/// structs, so dropping their array is enough.
		/// </summary>
		internal void PreUnload() {
			for (int i = 0, n = strengthSlots.Length; i < n; i++) {
				strengthSlots[i].Unbind();
			}
			for (int i = 0, n = biasSlots.Length; i < n; i++) {
				biasSlots[i].Unbind();
			}

			archetypeSlots = null;
			strengthSlots = null;
			biasSlots = null;
			customizePersonaService = null;
			personaService = null;
			playerProfileService = null;
		}

		/// <summary>
		/// Default and avatar edition both show the saved local persona; only persona edition shows
		/// the live customization.
		/// </summary>
		protected override void Refresh() {
			base.Refresh();

			if (currentMode == (int)SheetMode.PersonaEdition) {
				ShowEditablePersonaData();
			}
			else {
				ShowLocalPersonaData();
			}
		}

		/// <summary>
		/// Buttons are loaded before base.Load and handlers are attached after it. Unload detaches
		/// the same five handlers before base.Unload, so each handler is subscribed once per load.
		/// </summary>
		protected override void Load() {
			editAvatarButton.LoadIfNecessary();
			cancelChangesButton.LoadIfNecessary();
			saveChangesButton.LoadIfNecessary();
			editPersonaButton.LoadIfNecessary();
			shareButton.LoadIfNecessary();

			base.Load();

			editAvatarButton.LeftClick += EditAvatarButton_LeftClick;
			editPersonaButton.LeftClick += EditPersonaButton_LeftClick;
			cancelChangesButton.LeftClick += CancelChangesButton_LeftClick;
			saveChangesButton.LeftClick += SaveChangesButton_LeftClick;
			shareButton.LeftClick += ShareButton_LeftClick;
		}
		protected override void Unload() {
			editAvatarButton.LeftClick -= EditAvatarButton_LeftClick;
			editPersonaButton.LeftClick -= EditPersonaButton_LeftClick;
			cancelChangesButton.LeftClick -= CancelChangesButton_LeftClick;
			saveChangesButton.LeftClick -= SaveChangesButton_LeftClick;
			shareButton.LeftClick -= ShareButton_LeftClick;

			base.Unload();
		}



		void ProfileScreen.IPanel.Hide(bool instant) {
			base.Hide(instant);
		}
		void ProfileScreen.IPanel.Show(bool instant) {
			base.Show(instant);
		}
		void ProfileScreen.IPanel.UpdateVisibility(bool value, bool instant) {
			base.UpdateVisibility(value, instant);
		}

		/// <summary>
		/// Called when a persona item changes in the menu. It marks changes as pending, so save and
		/// cancel become interactive on the next refresh.
		/// </summary>
		public void PersonaMenu_PersonaItemInteraction() {
			isEditionPending = true;
			Dirtyfy();
		}

		/// <summary>
		/// Returns true when nothing is pending, with both callbacks null. Otherwise it returns
		/// false and hands back the save and revert actions, so the caller can let the player
		/// choose before leaving.
		/// </summary>
		public bool RequestLeaveMenu(out Action saveCallback, out Action discardCallback) {
			if (!isEditionPending) {
				saveCallback = null;
				discardCallback = null;

				return true;
			}

			saveCallback = SaveEditedPersona;
			discardCallback = ResetEditedPersona;
			return false;
		}

		/// <summary>
		/// Changing the profile screen mode drops the pending flag without saving or reverting. Any
		/// ProfileScreenMode other than the two edition modes maps to Default.
		/// </summary>
		public void SetMode(ProfileScreen.ProfileScreenMode newProfileScreenMode) {
			isEditionPending = false;
			switch (newProfileScreenMode) {
				case ProfileScreen.ProfileScreenMode.AvatarEdition:
					SetMode(SheetMode.AvatarEdition);
					break;

				case ProfileScreen.ProfileScreenMode.PersonaEdition:
					SetMode(SheetMode.PersonaEdition);
					break;

				default:
					SetMode(SheetMode.Default);
					break;
			}
		}
		/// <summary>
		/// Public entry that takes a SheetMode; the private int overload does the work.
		/// </summary>
		public void SetMode(SheetMode newSheetMode) {
			SetMode((int)newSheetMode);
		}

		/// <summary>
		/// Reads the customization service's current info by ref and fills the three slot rows
		/// against its dynamic limits. Strength and bias quality are summed into personaQuality,
		/// which feeds the value and difficulty labels; archetypes add nothing to it.
		/// </summary>
		private void ShowEditablePersonaData() {
			saveChangesButton.UITransform.InteractiveSelf = isEditionPending;
			cancelChangesButton.UITransform.InteractiveSelf = isEditionPending;

			ref CurrentCustomizableInfo editedPersonaInfo = ref customizePersonaService.CurrentCustomizableInfo;
			int personaQuality = 0;

			// Fill Archetypes
			{
				// Example: a limit of 3 with 5 available archetypes, 2 of them not neutral. Slots
				// 0 and 1 are bound, slot 2 is unbound, all three are shown, and the counter
				// formats 2 against 3.
				int dynamicArchetypeLimit = editedPersonaInfo.ArchetypeLimit;

				// If more archetype slots are needed, recreate the list
				if (dynamicArchetypeLimit > archetypeSlots.Length) {
					archetypeTable.ReserveChildren(dynamicArchetypeLimit, archetypeSample.transform, "ArchetypeItem");
					archetypeSlots = SelectedArchetypeItem.GetSlotsFromChildren(archetypeTable);
				}

				int allArchetypesCount = editedPersonaInfo.AvailableArchetypes.Length;
				int allSlotsCount = archetypeSlots.Length;
				int allArchetypeFilledCount = 0;

				for (int i = 0; i < allArchetypesCount; i++) {
					ref AvailableArchetype availableArchetype = ref editedPersonaInfo.AvailableArchetypes[i];

					// Neutral values should not be displayed
					if (availableArchetype.CurrentValue != PersonaArchetypeValue.Neutral) {
						// Filled slots are packed from index 0 in AvailableArchetypes order, not
						// by category index.
						archetypeSlots[allArchetypeFilledCount].Bind(availableArchetype.Category, availableArchetype.CurrentValue);

						// Increment filled slots count
						allArchetypeFilledCount++;

						// Don't overflow the table
						if (allArchetypeFilledCount >= allSlotsCount)
							break;
					}
				}

				// Visibility follows the limit and binding follows the filled count, so empty
				// placeholders appear up to the limit.
				for (int i = 0; i < allSlotsCount; i++) {
					// Display only the right amount of terr archetype items
					archetypeSlots[i].UpdateVisibility(i < dynamicArchetypeLimit);

					if (i >= allArchetypeFilledCount)
						archetypeSlots[i].Unbind();
				}

				archetypesValueLabel.Text = Utils.FormatUtils.FormatRatio(allArchetypeFilledCount, dynamicArchetypeLimit);
			}

			// Fill Strengths
			{
				int dynamicStrengthLimit = editedPersonaInfo.StrengthLimit;

				// If more Strength slots are needed, recreate the list
				if (dynamicStrengthLimit > strengthSlots.Length) {
					strengthTable.ReserveChildren(dynamicStrengthLimit, strengthSample.transform, "StrengthItem");
					strengthSlots = strengthTable.GetComponentsInChildren<SelectedStrengthItem>();
				}

				int allStrengthsCount = editedPersonaInfo.AvailableStrengths.Length;
				int allSlotsCount = strengthSlots.Length;
				int allStrengthsFilledCount = 0;

				for (int i = 0; i < allStrengthsCount; i++) {
					ref AvailableStrength availableStrength = ref editedPersonaInfo.AvailableStrengths[i];

					// An IndexInPersona of -1 marks a strength not chosen for this persona. Chosen
					// strengths are bound in AvailableStrengths order and their quality is added.
					if (availableStrength.IndexInPersona != -1) {
						strengthSlots[allStrengthsFilledCount].Bind(ref availableStrength);
						personaQuality += availableStrength.StrengthQuality;

						// Increment filled slots count
						allStrengthsFilledCount++;

						// Don't overflow the table
						if (allStrengthsFilledCount >= allSlotsCount)
							break;
					}
				}

				for (int i = 0; i < allSlotsCount; i++) {
					// Display only the right amount of stength items
					strengthSlots[i].UITransform.VisibleSelf = i < dynamicStrengthLimit;

					if (i >= allStrengthsFilledCount)
						strengthSlots[i].Unbind();
				}

				strengthsValueLabel.Text = Utils.FormatUtils.FormatRatio(allStrengthsFilledCount, dynamicStrengthLimit);
			}

			// Fill Biases
			{
				// Biases quantity limit = strengths quantity limit
				int dynamicBiasLimit = editedPersonaInfo.StrengthLimit;

				// If more Bias slots are needed, recreate the list
				if (dynamicBiasLimit > biasSlots.Length) {
					biasTable.ReserveChildren(dynamicBiasLimit, biasSample.transform, "BiasItem");
					biasSlots = biasTable.GetComponentsInChildren<SelectedBiasItem>();
				}

				int allBiasesCount = editedPersonaInfo.AvailableBiases.Length;
				int allSlotsCount = biasSlots.Length;
				int allBiasesFilledCount = 0;

				for (int i = 0; i < allBiasesCount; i++) {
					ref AvailableBias availableBias = ref editedPersonaInfo.AvailableBiases[i];

					// The rule matches strengths: -1 means not chosen, and each chosen bias adds
					// its BiasQuality to the same total.
					if (availableBias.IndexInPersona != -1) {
						biasSlots[allBiasesFilledCount].Bind(ref availableBias);
						personaQuality += availableBias.BiasQuality;

						// Increment filled slots count
						allBiasesFilledCount++;

						// Don't overflow the table
						if (allBiasesFilledCount >= allSlotsCount)
							break;
					}
				}

				for (int i = 0; i < allSlotsCount; i++) {
					// Display only the right amount of bias items
					biasSlots[i].UITransform.VisibleSelf = i < dynamicBiasLimit;

					if (i >= allBiasesFilledCount)
						biasSlots[i].Unbind();
				}

				biasesValueLabel.Text = Utils.FormatUtils.FormatRatio(allBiasesFilledCount, dynamicBiasLimit);
			}

			// Use the editing title when changes are pending
			string titlePath = isEditionPending ? "%PersonaMenu_PersonaNameEditingTitle" : "%PersonaMenu_PersonaNameTitle";
			// Only the title key depends on the pending flag; the application user name is passed
			// in both cases.
			personaNameLabel.Text = Utils.TextUtils.Localize(titlePath, Cyrotor.Framework.Application.UserName);

			// Example: strengths of quality 3 and 2 plus one bias of quality 1 give 6. That total
			// fills the value label and picks the difficulty label.
			personaValueLabel.Text = Utils.FormatUtils.FormatAmount(personaQuality);
			UpdatePersonaQualityLabel(personaQuality);
		}
		/// <summary>
		/// When no local persona can be filled, the whole sheet is hidden, an error is logged, and
		/// no label is updated.
		/// </summary>
		private void ShowLocalPersonaData() {
			bool isShown = OutgameUtils.PlayerProfile.TryFillLocalPersonaInfo(
				ref personaInfo,
				customPersonaeService,
				playerProfileService,
				personaService);

			UITransform.VisibleSelf = isShown;

			if (!isShown) {
				Diagnostics.LogError("No local persona found !");
				return;
			}

			FillPersonaData();
			personaNameLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_PersonaNameTitle", Framework.Application.UserName);
		}
		/// <summary>
		/// Unlike the edit view, slot counts here come from the persona itself, so every used item
		/// is shown and no limits apply.
		/// </summary>
		private void FillPersonaData() {
			int personaQuality = 0;

			// Fill Archetypes
			{
				int allArchetypesCount = personaInfo.ArchetypeValuePerCategory.Length;
				int filledArchetypesCount = 0;
				List<int> filledArchetypeIndexes = new List<int>(allArchetypesCount);

				// Category positions whose value is neutral are skipped; the rest are collected in
				// category order.
				for (int i = 0; i < allArchetypesCount; i++) {
					// Neutral values should not be displayed
					if (personaInfo.ArchetypeValuePerCategory[i] != PersonaArchetypeValue.Neutral) {
						filledArchetypeIndexes.Add(i);
					}
				}

				filledArchetypesCount = filledArchetypeIndexes.Count;
				// If more archetype slots are needed, recreate the list
				if (filledArchetypesCount > archetypeSlots.Length) {
					archetypeTable.ReserveChildren(filledArchetypesCount, archetypeSample.transform, "ArchetypeItem");
					archetypeSlots = SelectedArchetypeItem.GetSlotsFromChildren(archetypeTable);
				}

				int allSlotsCount = archetypeSlots.Length;

				// First fill only the filled slots
				for (int i = 0; i < allSlotsCount; i++) {
					if (i >= filledArchetypesCount) {
						// Unbind superfluous slots
						archetypeSlots[i].Unbind();
						archetypeSlots[i].UpdateVisibility(false);
					}
					else {
						int archetypeCategoryIndex = filledArchetypeIndexes[i];
						PersonaArchetypeValue archetypeValue = personaInfo.ArchetypeValuePerCategory[archetypeCategoryIndex];

						// The array index is cast directly to the category enum, so
						// ArchetypeValuePerCategory is read as indexed by category value. Example:
						// values [Neutral, X, Neutral, Y] bind slot 0 to category 1 and slot 1 to
						// category 3.
						archetypeSlots[i].Bind((PersonaArchetypeCategories)archetypeCategoryIndex, archetypeValue);
						archetypeSlots[i].UpdateVisibility(true);
					}
				}
			}

			// Fill Strengths
			{
				// UsedStrengthCount bounds the reads from Strengths, so only that many leading
				// entries are shown and counted.
				int usedStrengthCount = personaInfo.UsedStrengthCount;
				if (usedStrengthCount > strengthSlots.Length) {
					strengthTable.ReserveChildren(usedStrengthCount, strengthSample.transform, "StrengthItem");
					strengthSlots = strengthTable.GetComponentsInChildren<SelectedStrengthItem>();
				}

				int allSlotsCount = strengthSlots.Length;

				// First fill only the filled slots
				for (int i = 0; i < usedStrengthCount; i++) {
					strengthSlots[i].UITransform.VisibleSelf = true;
					strengthSlots[i].Bind(ref personaInfo.Strengths[i]);
					personaQuality += personaInfo.Strengths[i].StrengthQuality;
				}

				// Then clear the remaining supefluous slots
				for (int i = usedStrengthCount; i < allSlotsCount; i++) {
					strengthSlots[i].Unbind();
					strengthSlots[i].UITransform.VisibleSelf = false;
				}
			}

			// Fill Biases
			{
				// Biases follow the same pattern, using UsedBiasesCount and Biases.
				int usedBiasCount = personaInfo.UsedBiasesCount;
				if (usedBiasCount > biasSlots.Length) {
					biasTable.ReserveChildren(usedBiasCount, biasSample.transform, "BiasItem");
					biasSlots = biasTable.GetComponentsInChildren<SelectedBiasItem>();
				}

				int allSlotsCount = biasSlots.Length;

				// First fill only the filled slots
				for (int i = 0; i < usedBiasCount; i++) {
					biasSlots[i].UITransform.VisibleSelf = true;
					biasSlots[i].Bind(ref personaInfo.Biases[i]);
					personaQuality += personaInfo.Biases[i].BiasQuality;
				}

				// Then clear the remaining supefluous slots
				for (int i = usedBiasCount; i < allSlotsCount; i++) {
					biasSlots[i].Unbind();
					biasSlots[i].UITransform.VisibleSelf = false;
				}
			}

			personaValueLabel.Text = Utils.FormatUtils.FormatAmount(personaQuality);
			UpdatePersonaQualityLabel(personaQuality);
		}
		/// <summary>
		/// Maps the quality score to a difficulty level and styles the label from that level's
		/// UIMapper. Without a mapper, the color falls back to white and the text to an error
		/// string naming the level.
		/// </summary>
		private void UpdatePersonaQualityLabel(int qualityValue) {
			// Update difficulty
			PersonaDifficultyLevel personaDifficulty = OutgameUtils.PlayerProfile.GetPersonaDifficultyLevel(qualityValue);
			UIMapper personaDifficultyMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(personaDifficulty);

			personaQualityLabel.Color = personaDifficultyMapper != null ? personaDifficultyMapper.Color : Color.white;
			personaQualityLabel.Text = personaDifficultyMapper?.Title ?? Utils.TextUtils.ErrorText($"Missing UIMapper {personaDifficulty}");

			// Update bigger difficulty label
			personaQualityLabelBis.Color = personaQualityLabel.Color;
			// The second label copies the first, so both always match.
			personaQualityLabelBis.Text = personaQualityLabel.Text;
		}

		/// <summary>
		/// Every toggle is derived from the mode alone. Each edit button hides in its own mode;
		/// save, cancel and the three counters show only in persona edition; the persona value
		/// shows in either edition mode. Dirtyfy comes after currentMode is stored, so whatever it
		/// triggers sees the new mode.
		/// </summary>
		private void SetMode(int newSheetMode) {
			bool isAvatarEdition = (newSheetMode == (int)SheetMode.AvatarEdition);
			bool isPersonaEdition = (newSheetMode == (int)SheetMode.PersonaEdition);

			editAvatarButton.UITransform.VisibleSelf = !isAvatarEdition;
			editPersonaButton.UITransform.VisibleSelf = !isPersonaEdition;

			saveChangesButton.UITransform.VisibleSelf = isPersonaEdition;
			cancelChangesButton.UITransform.VisibleSelf = isPersonaEdition;

			archetypesValueLabel.UITransform.VisibleSelf = isPersonaEdition;
			strengthsValueLabel.UITransform.VisibleSelf = isPersonaEdition;
			biasesValueLabel.UITransform.VisibleSelf = isPersonaEdition;

			personaValueTitleLabel.UITransform.VisibleSelf = isAvatarEdition || isPersonaEdition;
			personaValueLabel.UITransform.VisibleSelf = isAvatarEdition || isPersonaEdition;

			currentMode = newSheetMode;
			Dirtyfy();
		}
		/// <summary>
		/// Saving and reverting differ only in the service call. Both clear the pending flag before
		/// raising OnCustomizePersonaEvent, so listeners see no pending edit.
		/// </summary>
		private void SaveEditedPersona() {
			customizePersonaService.SaveCurrentCustomization();
			isEditionPending = false;
			OnCustomizePersonaEvent?.Invoke();
			Dirtyfy();
		}
		private void ResetEditedPersona() {
			customizePersonaService.RevertPersonaChanges();
			isEditionPending = false;
			OnCustomizePersonaEvent?.Invoke();
			Dirtyfy();
		}

		/// <summary>
		/// These handlers only request a profile screen mode; the sheet's own mode is not changed
		/// here.
		/// </summary>
		private void EditAvatarButton_LeftClick(IUIButton button) {
			ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.AvatarEdition);
		}
		private void EditPersonaButton_LeftClick(IUIButton button) {
			ProfileScreen.RequestShow(ProfileScreen.ProfileScreenMode.PersonaEdition);
		}
		/// <summary>
		/// Asks for confirmation first. Cancel only dismisses the message, and Ok reverts through
		/// ResetEditedPersona.
		/// </summary>
		private void CancelChangesButton_LeftClick(IUIButton button) {
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message() {
				Title = "%PersonaMenu_ResetConfirmationTitle",
				Description = "%PersonaMenu_ResetConfirmationDescription",
				Buttons = new MessageBoxButton.Data[] {
						new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, isDismiss: true),
						new MessageBoxButton.Data(MessageBox.Choice.Ok, () => {
							ResetEditedPersona();
							return true;
						}),
				},
			});
		}
		/// <summary>
		/// Saves at once, with no confirmation, unlike cancel.
		/// </summary>
		private void SaveChangesButton_LeftClick(IUIButton button) {
			SaveEditedPersona();
		}
		private void ShareButton_LeftClick(IUIButton button) {
		}

		/// <summary>
		/// Stored as an int in currentMode; values follow declaration order starting at 0.
		/// </summary>
		public enum SheetMode {
			Default = 0,
			AvatarEdition,
			PersonaEdition,
			CommunityYourPersona
		}

		/// <summary>
		/// Struct kind of component.
		/// Read-optimized.
		/// </summary>
		private struct SelectedArchetypeItem {
			/// <summary>
			/// Holds references only. Bind and Unbind write through them to the label and tooltip
			/// and never change the struct's own fields.
			/// </summary>
			private UITransform uiTransform;
			private UILabel label;
			private UITooltip tooltip;

			private bool IsLoaded => label?.Loaded ?? false;

			/// <summary>
			/// Each UILabel found under the parent becomes one slot, paired with its transform and
			/// tooltip. The slot count is the number of labels found.
			/// </summary>
			public static SelectedArchetypeItem[] GetSlotsFromChildren(UITransform parent) {
				var allLabels = parent.GetComponentsInChildren<UILabel>();
				int slotCount = allLabels.Length;
				var slots = new SelectedArchetypeItem[slotCount];

				for (int i = 0; i < slotCount; i++) {
					slots[i].uiTransform = allLabels[i].UITransform;
					slots[i].label = allLabels[i];
					slots[i].tooltip = allLabels[i].GetTooltip();
				}

				return slots;
			}

			/// <summary>
			/// Resolves the AI archetype for the category and value, then looks up its UIMapper. A
			/// missing mapper yields error text for both the name and the tooltip.
			/// </summary>
			public void Bind(PersonaArchetypeCategories archetypeCategory, PersonaArchetypeValue archetypeValue) {
				var archetype = archetypeCategory.GetAIArchetype(archetypeValue);
				var archetypeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(archetype);
				string name = archetypeMapper?.Title ?? Utils.TextUtils.ErrorText(archetype.ToString());

				label.Text = Utils.TextUtils.Localize("%PersonaCollection_YourPersonaArchetypeElementTitle", name);

				// A slot without a tooltip just skips the message.
				if (tooltip) {
					tooltip.Message = archetypeMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
				}
			}
			public void Unbind() {
				label.Text = string.Empty;

				if (tooltip) {
					tooltip.Message = string.Empty;
				}
			}
			/// <summary>
			/// Shows or hides the label's transform only; bound text is left as it is.
			/// </summary>
			public void UpdateVisibility(bool newVisibility) {
				uiTransform.VisibleSelf = newVisibility;
			}
		}
	}
}
