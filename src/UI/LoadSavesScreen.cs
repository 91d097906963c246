/*
 * Lists the game saves in a scrolling, sortable list and lets the player create, overwrite, load
 * or delete them. The static Mode must be set to Save or Load before the window is shown; showing
 * it then resets sorting and starts enumerating save files. SpecificUpdate turns saves into pooled
 * list items a few at a time within a per-update time budget, and the list is sorted and shown
 * once enumeration ends. List items call back through LoadSavesInfoItem.IClient to expand, load,
 * delete or save over an entry. The save button is enabled or disabled from the typed name, which
 * is checked against the listed saves for reserved or conflicting names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Framework.Storage.LocalDrive;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Wrappers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class LoadSavesScreen : UIWindow, LoadSavesInfoItem.IClient
	{
		/// <summary>
		/// Invalid is the default value and the value restored after every hide, so a caller must
		/// choose Save or Load before each show.
		/// </summary>
		public enum GameSavesMode
		{
			Invalid,
			Save,
			Load
		}

		/// <summary>
		/// The values double as indices into ComparePerSortingRule, allSortTogglesPerRule and the
		/// sorter's rule ids, so their order must match those arrays.
		/// </summary>
		private enum SortingRules
		{
			Mode,
			Name,
			Date,
			Type
		}

		/// <summary>
		/// Read by OnBeginShow to pick the header and by BindNextSave to bind items in save or load
		/// style; OnEndHide sets it back to Invalid.
		/// </summary>
		public static LoadSavesScreen.GameSavesMode Mode = GameSavesMode.Invalid;

		[NonSerialized]
		private TitleAndDescription saveTooltipTarget = new TitleAndDescription();

		[Header("Save Header")]
		[SerializeField]
		private UITransform saveHeader;

		[SerializeField]
		private UITextField saveNameTextField;

		[SerializeField]
		private UIButton saveButton;

		[SerializeField]
		private UILabel saveButtonLabel;

		[SerializeField]
		private UITooltip saveButtonTooltip;

		[SerializeField]
		private UIToggle saveOnCloudToggle;

		[Header("Load Header")]
		[SerializeField]
		private UITransform loadHeader;

		[SerializeField]
		private UIToggle loadCloudSavesOnlyToggle;

		[SerializeField]
		private UIButton newGameButton;

		[Header("Sorting")]
		[SerializeField]
		private UIThreeStatesToggle modeSortToggle;

		[SerializeField]
		private UIThreeStatesToggle nameSortToggle;

		[SerializeField]
		private UIThreeStatesToggle dateHourSortToggle;

		[SerializeField]
		private UIThreeStatesToggle typeSortToggle;

		[NonSerialized]
		private UIThreeStatesToggle[] allSortTogglesPerRule;

		[Header("Items")]
		[SerializeField]
		private UIScrollView loadSaveItemsScrollview;

		[SerializeField]
		private UITransform loadSaveItemsGroup;

		[SerializeField]
		private LoadSavesInfoItem loadSaveItemSample;

		/// <summary>
		/// Items are taken from this pool while binding and handed back when the list is cleared or
		/// a save is deleted.
		/// </summary>
		private Pool<LoadSavesInfoItem> loadSaveItemsPool;

		/// <summary>
		/// Reset to a single Date rule on each show; SortToggle_Switch pushes further rules that
		/// SortLoadSavesInfoItems then applies.
		/// </summary>
		private MultiSorter<LoadSavesInfoItem> currentSaveItemsSorter = new MultiSorter<LoadSavesInfoItem>();

		/// <summary>
		/// Items in their current display order; GetGameSaveThatWillBeOverwritten scans them in
		/// this order, so the first match wins.
		/// </summary>
		private List<LoadSavesInfoItem> currentLoadSaveItems = new List<LoadSavesInfoItem>();

		/// <summary>
		/// One comparer per SortingRules value, in enum order: Mode compares IsAutoSave, Name
		/// compares SaveTitle, Date compares LastModificationDate and Type compares IsSoloSave.
		/// </summary>
		private static readonly Func<LoadSavesInfoItem, LoadSavesInfoItem, int>[] ComparePerSortingRule = new Func<LoadSavesInfoItem, LoadSavesInfoItem, int>[]
		{
			(LoadSavesInfoItem lhs, LoadSavesInfoItem rhs) => lhs.GameSave.IsAutoSave.CompareTo(rhs.GameSave.IsAutoSave),
			(LoadSavesInfoItem lhs, LoadSavesInfoItem rhs) => lhs.GameSave.SaveTitle.CompareTo(rhs.GameSave.SaveTitle),
			(LoadSavesInfoItem lhs, LoadSavesInfoItem rhs) => lhs.GameSave.LastModificationDate.CompareTo(rhs.GameSave.LastModificationDate),
			(LoadSavesInfoItem lhs, LoadSavesInfoItem rhs) => lhs.GameSave.IsSoloSave.CompareTo(rhs.GameSave.IsSoloSave)
		};

		/// <summary>
		/// While true, SpecificUpdate keeps calling BindNextSave, and SortLoadSavesInfoItems does
		/// nothing.
		/// </summary>
		private bool isWaitingForGameSavesBinding;

		/// <summary>
		/// Live enumeration of save files that BindNextSave advances one file per call; set to null
		/// when enumeration ends or is abandoned.
		/// </summary>
		private IEnumerator<GameSaveFile> gameSaveFilesEnumerator;

		[SerializeField]
		private UITransform savesLoadingLabel;

		[SerializeField]
		private UITransform loadFullscreenBackgroundObject;

		[SerializeField]
		private UIButton mainMenuButton;

		/// <summary>
		/// Milliseconds of binding allowed per SpecificUpdate call before the loop yields.
		/// </summary>
		private static readonly double BudgetPerGameSaveBinding = 20.0;

		private IGameSerializationService gameSerializationService;

		private IStorageManagementService storageManagementService;

		private IRuntimeService runtimeService;

		/// <summary>
		/// Keeps at most one item expanded; collapsing clears the name field.
		/// </summary>
		void LoadSavesInfoItem.IClient.OnExpandRequested(LoadSavesInfoItem item, bool state)
		{
			RefreshLoadSaveItemsExpansion(state ? item : null);
			if (state == true)
			{
				if (Mode == LoadSavesScreen.GameSavesMode.Save)
				{
					// In Save mode the field gets the title with rich text and invalid container
					// characters removed, the same cleaning GetGameSaveThatWillBeOverwritten
					// applies, so the button then shows the save-over label for this entry.
					string saveName = global::Cyrotor.Mercury.UI.Helpers.TextUtils.ClearTextFromRichText(item.GameSave.SaveTitle);
					saveName = global::Cyrotor.Mercury.UI.Helpers.TextUtils.RemoveCharsFromString(saveName, global::Cyrotor.Framework.Storage.StorageContainer.InvalidContainerNameChars);
					this.saveNameTextField.ReplaceText(saveName);
					this.saveNameTextField.Focus(true);
				}
			}
			else
			{
				ClearSaveNameTextField();
			}
			// Recomputes the label, tooltip and enabled state for the new name.
			RefreshSaveButton();
		}

		void LoadSavesInfoItem.IClient.OnExpandAnimationTick(LoadSavesInfoItem item)
		{
			global::Cyrotor.Mercury.UI.Helpers.PositioningUtils.EnsureItemsVisibilityWithScrollview(this.loadSaveItemsScrollview, item.UITransform);
		}

		void LoadSavesInfoItem.IClient.OnDeleteRequested(LoadSavesInfoItem item)
		{
			// Delete requests are ignored unless the window is fully shown, so no confirmation
			// opens while it is still animating in or out.
			if (this.Visibility != global::Cyrotor.UI.UIAbstractShowable.VisibilityState.VisibleDone)
			{
				return;
			}
			GameSave gameSave = item.GameSave;
			if (gameSave == null)
			{
				Diagnostics.LogError("Delete requested by invalid item.");
				return;
			}

			// Only the Ok button deletes; Cancel leaves the save and the list unchanged.
			MessageModalWindow.ShowMessage(
				new MessageModalWindow.Message
				{
					Title = "%GameSavesDeletionTitle",
					Description = Utils.TextUtils.Localize("%GameSavesDeletionDescription", gameSave.SaveTitle, false),
					Buttons = new MessageBoxButton.Data[]
					{
						new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
						new MessageBoxButton.Data(MessageBox.Choice.Ok, () => TryDeleteSave(item), false)
					}
				});
		}

		/// <summary>
		/// Loads the chosen save, either inside the current multiplayer session or by switching the
		/// runtime to the out-game state with the save as a parameter; the window is hidden even
		/// when loading fails or no descriptor is found.
		/// </summary>
		void LoadSavesInfoItem.IClient.OnLoadRequested(LoadSavesInfoItem item)
		{
			GameSave gameSave = item.GameSave;
			try
			{
				GameSaveDescriptor gameSaveDescriptor = gameSerializationService.RetrieveGameSaveDescriptorFromSave(gameSave.StorageContainerInfo);
				if (gameSaveDescriptor != null)
				{
					// The serialization tolerance check applies only when the application
					// version's Accessibility value is 2 or more; a mismatch stops the load but
					// the window is still hidden below.
					if ((int)global::Cyrotor.Framework.Application.Version.Accessibility >= 2 && gameSaveDescriptor.Version.SerializationToleranceLevel != global::Cyrotor.Framework.Application.Version.SerializationToleranceLevel)
					{
						Diagnostics.LogError("Attempting to load game with non-matching serialization tolerance level {0} versus application's {1}.", gameSaveDescriptor.Version.SerializationToleranceLevel, global::Cyrotor.Framework.Application.Version.SerializationToleranceLevel);
						return;
					}
					RequestLoadGameSaveDescriptor loadRequest = null;
					if (gameSaveDescriptor.GameSaveSessionDescriptor != null && gameSaveDescriptor.GameSaveSessionDescriptor.SessionMode == SessionMode.Multiplayer)
					{
						ISessionService service = Cyrotor.Framework.Services.GetService<ISessionService>();
						// The in-session load is only considered when this client hosts a
						// multiplayer session with more than one member.
						if (service != null && service.Session != null && service.Session.SessionMode == SessionMode.Multiplayer && service.Session.IsHosting && service.Session.MemberCount > 1)
						{
							// Becomes false as soon as one session member has no slot in the save
							// with matching credentials.
							bool allMembers = true;
							using (IEnumerator<Cyrotor.Framework.Session.Member> memberEnumerator = service.Session.Members.GetEnumerator())
							{
								while (memberEnumerator.MoveNext())
								{
									Cyrotor.Framework.Session.Member member = memberEnumerator.Current;
									if (gameSaveDescriptor.GameSaveSessionSlotDescriptors == null || !gameSaveDescriptor.GameSaveSessionSlotDescriptors.Any(slot => slot.UserCredentials == member.UserCredentials.ToString()))
									{
										allMembers = false;
										break;
									}
								}
							}
							Metadata metadata = gameSaveDescriptor.GameSaveSessionDescriptor.Metadata.FirstOrDefault(a => a.Key == "GameOption_SlotCount");
							int slotCount;
							// If the slot count is absent or does not parse, slotCount is 0, so
							// only allMembers can allow the load. Example: 3 members, one of them
							// not in the save, slot count 2: allMembers is false and 2 < 3, so the
							// state change below is posted instead.
							int.TryParse(metadata.Value, out slotCount);
							if (allMembers || slotCount >= service.Session.MemberCount)
							{
								Diagnostics.Log(string.Format("Requesting to load a game while hosting a multiplayer game; with 'allMembers' = {0} and 'GameSaveSessionDescriptor.SlotCount' {1} >= {2}.", allMembers, slotCount, service.Session.MemberCount));
								loadRequest = new RequestLoadGameSaveDescriptor
								{
									GameSaveDescriptor = gameSaveDescriptor
								};
							}
							else
							{
								Diagnostics.Log(string.Format("Not requesting to load a game (hence will leave the game instead) while hosting a multiplayer game; with 'allMembers' = {0} and 'GameSaveSessionDescriptor.SlotCount' {1} < {2}.", allMembers, slotCount, service.Session.MemberCount));
							}
						}
					}
					// A solo save, or a multiplayer save loaded while not hosting, also takes the
					// state change path.
					if (loadRequest != null)
					{
						SandboxManager.PostRequest(loadRequest);
					}
					else
					{
						runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[]
						{
							new RuntimeStateGameSaveDescriptorParameter(gameSaveDescriptor)
						});
					}
				}
			}
			catch
			{
				Diagnostics.LogError("Failed to load game '{0}'.", gameSave.SaveTitle);
			}
			WindowsUtils.HideWindow(this, false);
			// When loading from the in-game pause menu, that menu is hidden as well.
			if (runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame)
			{
				WindowsUtils.HideWindow(WindowsUtils.GetWindow<PauseMenuModalWindow>(), false);
			}
			RefreshLoadSaveItemsExpansion(null, false);
			ClearSaveNameTextField();
		}

		/// <summary>
		/// Saves over this item's save even if the typed name differs, but only while the save
		/// button is enabled.
		/// </summary>
		void LoadSavesInfoItem.IClient.OnSaveOverRequested(LoadSavesInfoItem item)
		{
			SaveUsingEnteredName(item);
			RefreshLoadSaveItemsExpansion(null, false);
			ClearSaveNameTextField();
		}

		/// <summary>
		/// Child widgets are loaded before base.Load and before their events are subscribed; Unload
		/// removes the same handlers.
		/// </summary>
		protected override void Load()
		{
			this.saveNameTextField.LoadIfNecessary();
			this.saveButton.LoadIfNecessary();
			this.mainMenuButton.LoadIfNecessary();
			this.loadCloudSavesOnlyToggle.LoadIfNecessary();
			this.saveOnCloudToggle.LoadIfNecessary();
			this.loadSaveItemsGroup.LoadIfNecessary();
			this.loadSaveItemSample.LoadIfNecessary();
			base.Load();
			this.saveNameTextField.TextChange += this.SaveNameTextField_TextChange;
			this.saveNameTextField.TextValidation += this.SaveNameTextField_TextValidation;
			this.saveButton.LeftClick += this.SaveButton_LeftClick;
			this.mainMenuButton.LeftClick += this.MenuButton_LeftClick;
			this.loadCloudSavesOnlyToggle.Switch += this.CloudToggles_Switch;
			this.saveOnCloudToggle.Switch += this.CloudToggles_Switch;
			LoadSortToggles();
			// The pool calls LoadInfoItem and UnloadInfoItem for each item it creates or discards.
			this.loadSaveItemsPool.Load(this.loadSaveItemsGroup, this.loadSaveItemSample, this.LoadInfoItem, this.UnloadInfoItem);
		}

		protected override void Unload()
		{
			this.loadSaveItemsPool.Unload();
			UnloadSortToggles();
			this.saveNameTextField.TextChange -= this.SaveNameTextField_TextChange;
			this.saveNameTextField.TextValidation -= this.SaveNameTextField_TextValidation;
			this.loadCloudSavesOnlyToggle.Switch -= this.CloudToggles_Switch;
			this.saveOnCloudToggle.Switch -= this.CloudToggles_Switch;
			this.saveButton.LeftClick -= this.SaveButton_LeftClick;
			this.mainMenuButton.LeftClick -= this.MenuButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Waits until both services are bound before counting saves, because the count needs the
		/// serialization service.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Services.DoWaitForBindService<IGameSerializationService>(delegate(IGameSerializationService service)
			{
				this.gameSerializationService = service;
			});
			yield return Services.DoWaitForBindService<IStorageManagementService>(delegate(IStorageManagementService service)
			{
				this.storageManagementService = service;
			});
			this.runtimeService = Services.GetService<IRuntimeService>();
			// Counts only saves that would be presented so the pool can reserve that many items
			// ahead of the first binding; saves added later are still created on demand by
			// GetOrCreateItem.
			IEnumerator<GameSaveFile> saveFileEnumerator = this.gameSerializationService.EnumerateGameSaveFiles().GetEnumerator();
			int validSaveCount = 0;
			while (saveFileEnumerator.MoveNext())
			{
				GameSaveFile gameSaveFile = saveFileEnumerator.Current;
				GameSaveMetadata metadata = new GameSaveMetadata(gameSaveFile.StorageContainerInfo);
				if (PresentationUtils.IsGameSaveValidForPresentation(ref metadata))
				{
					validSaveCount++;
				}
			}
			this.loadSaveItemsPool.ReserveItems(validSaveCount);
			this.saveButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.saveTooltipTarget, null);
			// Stops the field from accepting characters that are invalid in container names;
			// PreUnload resets this to empty.
			this.saveNameTextField.BlackList = new string(StorageContainer.InvalidContainerNameChars);
			yield break;
		}

		protected override void PreUnload()
		{
			base.PreUnload();
			this.saveNameTextField.BlackList = string.Empty;
			ClearLoadSavesInfoItems();
			this.gameSerializationService = null;
			this.storageManagementService = null;
			this.runtimeService = null;
			this.saveButtonTooltip.Unbind(true);
			this.saveTooltipTarget.Clear();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Without a valid Mode the window hides at once and nothing is bound.
			if (LoadSavesScreen.Mode == LoadSavesScreen.GameSavesMode.Invalid)
			{
				global::Cyrotor.UI.Diagnostics.LogError("Unknown Mode '{0}'. Make sure you set LoadSavesScreen.Mode before you show this Window.", new object[]
				{
					LoadSavesScreen.Mode
				});
				WindowsUtils.HideWindow(this, true);
				return;
			}
			bool isSaveMode = LoadSavesScreen.Mode == LoadSavesScreen.GameSavesMode.Save;
			bool isOutGame = this.runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_OutGame;
			this.saveHeader.VisibleSelf = isSaveMode;
			this.loadHeader.VisibleSelf = !isSaveMode;
			// The full-screen background is shown only when loading from outside a game.
			this.loadFullscreenBackgroundObject.VisibleSelf = (!isSaveMode && isOutGame);
			this.mainMenuButton.UITransform.VisibleSelf = isOutGame;
			this.currentSaveItemsSorter.ClearRules();
			// Each show starts from a single Date rule with order false, which RefreshSorterStates
			// then shows on the date toggle.
			this.currentSaveItemsSorter.PushRule(2, false, LoadSavesScreen.ComparePerSortingRule[2]);
			this.RefreshSorterStates();
			if (isSaveMode)
			{
				ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
				string factionTitle = Utils.DataUtils.GetLocalizedTitle(empireInfo.CurrentFactionDefinitionName);
				// The default save name is a localized format filled with the current faction's
				// title and the current turn.
				this.saveNameTextField.ReplaceText(Utils.TextUtils.Localize("%GameSavesDefaultSaveTitleFormat", factionTitle, (float)Snapshots.GameSnapshot.PresentationData.CurrentTurn));
				this.saveNameTextField.Focus(true);
			}
			RefreshCloudToggles();
			StartLoadSavesItemRebinding();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Releases global focus only when this window's field holds it, so other focus is left
			// alone.
			if (this.saveNameTextField.Focused == true)
			{
				UIInteractivityManager.Instance.SetFocus(null);
			}
		}

		protected override void OnEndHide(bool instant)
		{
			// Reset here so the next show must set Mode again; binding is also stopped and all
			// items are returned to the pool.
			LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Invalid;
			this.isWaitingForGameSavesBinding = false;
			this.gameSaveFilesEnumerator = null;
			ClearSaveNameTextField();
			ClearLoadSavesInfoItems();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// Binds saves until enumeration ends or the elapsed time exceeds
			// BudgetPerGameSaveBinding. The check runs after each bind, so at least one save is
			// bound per call and the last one may overrun the budget.
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			while (this.isWaitingForGameSavesBinding)
			{
				BindNextSave();
				if (stopwatch.ElapsedMilliseconds > LoadSavesScreen.BudgetPerGameSaveBinding)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Items start hidden and report back to this window through Client.
		/// </summary>
		private void LoadInfoItem(LoadSavesInfoItem item)
		{
			item.Client = this;
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadInfoItem(LoadSavesInfoItem item)
		{
			item.Client = null;
		}

		/// <summary>
		/// Passing null collapses every item; otherwise only the given item ends up expanded.
		/// </summary>
		private void RefreshLoadSaveItemsExpansion(LoadSavesInfoItem expandedItem, bool instant = false)
		{
			int count = this.currentLoadSaveItems.Count;
			for (int i = 0; i < count; i++)
			{
				LoadSavesInfoItem item = this.currentLoadSaveItems[i];
				item.SetExpanded(expandedItem == item, instant);
			}
		}

		private void SortLoadSavesInfoItems()
		{
			if (this.isWaitingForGameSavesBinding == true)
			{
				return;
			}
			// After sorting the list, sibling indices are rewritten so the on-screen order matches
			// the list.
			this.currentLoadSaveItems.Sort(this.currentSaveItemsSorter);
			int count = this.currentLoadSaveItems.Count;
			for (int i = 0; i < count; i++)
			{
				this.currentLoadSaveItems[i].transform.SetSiblingIndex(i);
			}
		}

		/// <summary>
		/// Each item is collapsed instantly and unbound before going back to the pool, and the list
		/// is emptied.
		/// </summary>
		private void ClearLoadSavesInfoItems()
		{
			int count = this.currentLoadSaveItems.Count;
			for (int i = 0; i < count; i++)
			{
				LoadSavesInfoItem loadSavesInfoItem = this.currentLoadSaveItems[i];
				loadSavesInfoItem.SetExpanded(false, true);
				loadSavesInfoItem.Unbind();
				this.loadSaveItemsPool.ReleaseItem(loadSavesInfoItem);
			}
			this.currentLoadSaveItems.Clear();
		}

		private void LoadSortToggles()
		{
			// Array size comes from the enum, and each toggle is stored at its rule's index: Mode
			// 0, Name 1, Date 2, Type 3.
			int ruleCount = Enum.GetValues(typeof(LoadSavesScreen.SortingRules)).Length;
			this.allSortTogglesPerRule = new UIThreeStatesToggle[ruleCount];
			this.allSortTogglesPerRule[0] = this.modeSortToggle;
			this.allSortTogglesPerRule[1] = this.nameSortToggle;
			this.allSortTogglesPerRule[3] = this.typeSortToggle;
			this.allSortTogglesPerRule[2] = this.dateHourSortToggle;
			for (int i = 0; i < ruleCount; i++)
			{
				UIThreeStatesToggle toggle = this.allSortTogglesPerRule[i];
				if (toggle != null)
				{
					toggle.Switch += this.SortToggle_Switch;
				}
			}
		}

		private void UnloadSortToggles()
		{
			// Tolerates a null array so it can run even if LoadSortToggles did not.
			int ruleCount = (this.allSortTogglesPerRule != null) ? this.allSortTogglesPerRule.Length : 0;
			for (int i = 0; i < ruleCount; i++)
			{
				UIThreeStatesToggle toggle = this.allSortTogglesPerRule[i];
				if (toggle != null)
				{
					toggle.Switch -= this.SortToggle_Switch;
				}
			}
			this.allSortTogglesPerRule = null;
		}

		/// <summary>
		/// A toggle with no rule in the sorter is shown as unspecified; otherwise its state shows
		/// that rule's order.
		/// </summary>
		private void RefreshSorterStates()
		{
			int ruleCount = (this.allSortTogglesPerRule != null) ? this.allSortTogglesPerRule.Length : 0;
			for (int i = 0; i < ruleCount; i++)
			{
				UIThreeStatesToggle toggle = this.allSortTogglesPerRule[i];
				if (toggle != null)
				{
					bool order = false;
					bool hasOrder = this.currentSaveItemsSorter.TryGetOrder(i, out order);
					toggle.Unspecified = !hasOrder;
					if (hasOrder == true)
					{
						toggle.State = order;
					}
				}
			}
		}

		/// <summary>
		/// Drops the current items and restarts enumeration; the list stays hidden behind the
		/// loading label until BindNextSave reaches the end.
		/// </summary>
		private void StartLoadSavesItemRebinding()
		{
			ClearLoadSavesInfoItems();
			this.isWaitingForGameSavesBinding = true;
			this.savesLoadingLabel.VisibleSelf = true;
			this.loadSaveItemsGroup.VisibleSelf = false;
			this.gameSaveFilesEnumerator = this.gameSerializationService.EnumerateGameSaveFiles().GetEnumerator();
		}

		/// <summary>
		/// Advances the enumeration by one file. A save that fails the presentation check uses up
		/// the step without adding an item.
		/// </summary>
		private void BindNextSave()
		{
			if (this.gameSaveFilesEnumerator.MoveNext() == true)
			{
				GameSaveFile gameSaveFile = this.gameSaveFilesEnumerator.Current;
				GameSaveMetadata metadata = new GameSaveMetadata(gameSaveFile.StorageContainerInfo);
				if (PresentationUtils.IsGameSaveValidForPresentation(ref metadata) == false)
				{
					return;
				}
				LoadSavesInfoItem item = this.loadSaveItemsPool.GetOrCreateItem(false);
				item.Bind(ref gameSaveFile.StorageContainerInfo, LoadSavesScreen.Mode == LoadSavesScreen.GameSavesMode.Save);
				this.currentLoadSaveItems.Add(item);
				return;
			}
			else
			{
				// Runs once when enumeration is exhausted: the button is refreshed now that every
				// save is listed, the list is shown, binding stops and the pending sort is
				// applied.
				RefreshSaveButton();
				this.loadSaveItemsGroup.UITransform.VisibleSelf = true;
				this.savesLoadingLabel.VisibleSelf = false;
				this.gameSaveFilesEnumerator = null;
				this.UITransform.InteractiveSelf = true;
				this.isWaitingForGameSavesBinding = false;
				SortLoadSavesInfoItems();
				return;
			}
		}

		/// <summary>
		/// Both toggles show the same stored value and are visible only when cloud remote storage
		/// is supported.
		/// </summary>
		private void RefreshCloudToggles()
		{
			bool isCloudRemoteStorageSupported = global::Cyrotor.Mercury.Application.IsCloudRemoteStorageSupported;
			bool value = global::Cyrotor.Framework.Application.Registry.GetValue<bool>(global::Cyrotor.Mercury.Registers.CloudRemoteStorage, false);
			this.loadCloudSavesOnlyToggle.UITransform.VisibleSelf = isCloudRemoteStorageSupported;
			this.saveOnCloudToggle.UITransform.VisibleSelf = isCloudRemoteStorageSupported;
			this.loadCloudSavesOnlyToggle.State = value;
			this.saveOnCloudToggle.State = value;
		}

		/// <summary>
		/// The label, tooltip and enabled state depend on whether the typed name matches a listed
		/// save. The button is enabled only when ComputeSaveFailureFlags returns no flags.
		/// </summary>
		private void RefreshSaveButton()
		{
			string saveName = this.saveNameTextField.Text;
			GameSave gameSaveThatWillBeOverwritten = GetGameSaveThatWillBeOverwritten(saveName);
			UIFailureFlags failureFlags = ComputeSaveFailureFlags(saveName, gameSaveThatWillBeOverwritten);
			string description = string.Empty;
			if (gameSaveThatWillBeOverwritten != null)
			{
				this.saveButtonLabel.Text = "%GameSavesSaveOverButtonTitle";
				description = "%GameSavesSaveOverButtonDescription";
			}
			else
			{
				this.saveButtonLabel.Text = "%GameSavesSaveButtonTitle";
				description = "%GameSavesSaveButtonDescription";
			}
			this.saveButton.UITransform.InteractiveSelf = (failureFlags == (UIFailureFlags)0L);
			this.saveTooltipTarget.Title = this.saveButtonLabel.Text;
			this.saveTooltipTarget.Description = description;
			this.saveTooltipTarget.Failures = FailureUtils.GenerateFailures<UIFailureFlags>(failureFlags).Translate(false);
		}

		/// <summary>
		/// Checks run in order and the first failure is returned. Example: "" gives EmptySaveName;
		/// "auto-save 3" gives ReservedSaveNamePlusError; a name matching a listed auto-save also
		/// gives ReservedSaveNamePlusError.
		/// </summary>
		private UIFailureFlags ComputeSaveFailureFlags(string saveNameToCheck, GameSave overwrittenGameSave = null)
		{
			if (string.IsNullOrEmpty(saveNameToCheck) == true)
			{
				return UIFailureFlags.EmptySaveName;
			}
			if (StorageContainer.IsContainerNameValid(saveNameToCheck) == false || global::Cyrotor.Mercury.UI.Helpers.TextUtils.IsStringOnlySpaces(saveNameToCheck))
			{
				return UIFailureFlags.ForbiddenCharactersSaveName;
			}
			if (saveNameToCheck.StartsWith("auto-save"))
			{
				return UIFailureFlags.ReservedSaveNamePlusError;
			}
			// The caller's overwrite target is reused when given, to avoid scanning the list a
			// second time.
			overwrittenGameSave = (overwrittenGameSave ?? GetGameSaveThatWillBeOverwritten(saveNameToCheck));
			if (overwrittenGameSave != null && overwrittenGameSave.IsAutoSave == true)
			{
				return UIFailureFlags.ReservedSaveNamePlusError;
			}
			return (UIFailureFlags)0L;
		}

		/// <summary>
		/// A name matches a listed save when it equals either the storage container name or the
		/// title cleaned of rich text and invalid container characters. An empty or null name never
		/// matches.
		/// </summary>
		private GameSave GetGameSaveThatWillBeOverwritten(string saveNameToCheck)
		{
			if (string.IsNullOrEmpty(saveNameToCheck) == false)
			{
				int count = this.currentLoadSaveItems.Count;
				for (int i = 0; i < count; i++)
				{
					GameSave gameSave = this.currentLoadSaveItems[i].GameSave;
					string cleanSaveTitle = global::Cyrotor.Mercury.UI.Helpers.TextUtils.ClearTextFromRichText(gameSave.SaveTitle);
					cleanSaveTitle = global::Cyrotor.Mercury.UI.Helpers.TextUtils.RemoveCharsFromString(cleanSaveTitle, global::Cyrotor.Framework.Storage.StorageContainer.InvalidContainerNameChars);
					if (saveNameToCheck == gameSave.StorageContainerInfo.Name || saveNameToCheck == cleanSaveTitle)
					{
						return gameSave;
					}
				}
			}
			return null;
		}

		private void ClearSaveNameTextField()
		{
			this.saveNameTextField.ReplaceText(string.Empty);
			this.saveNameTextField.ResetState();
		}

		/// <summary>
		/// Does nothing while the save button is disabled, so names rejected by
		/// ComputeSaveFailureFlags are never saved.
		/// </summary>
		private void SaveUsingEnteredName(LoadSavesInfoItem forcedOverwrittenItem = null)
		{
			if (this.saveButton.UITransform.InteractiveSelf == false)
			{
				return;
			}
			string validSaveName = string.Empty;
			GameSave gameSave = forcedOverwrittenItem?.GameSave ?? GetGameSaveThatWillBeOverwritten(this.saveNameTextField.Text);
			if (gameSave != null)
			{
				// Auto-saves and quicksaves keep their existing container name; other targets get
				// a container name generated from the typed text.
				if (gameSave.IsAutoSave == true || gameSave.IsQuicksave == true)
				{
					validSaveName = gameSave.StorageContainerInfo.Name;
				}
				else
				{
					validSaveName = this.storageManagementService.GenerateValidContainerName(this.saveNameTextField.Text, false);
				}
			}
			else
			{
				validSaveName = this.storageManagementService.GenerateValidContainerName(this.saveNameTextField.Text, false);
			}

			// When a container with that name already exists, saving waits for confirmation; the
			// Ok button's callback captures validSaveName, so clearing the field below does not
			// change it.
			if (this.gameSerializationService.SaveExists(validSaveName) == true)
			{
				MessageModalWindow.ShowMessage(
					new MessageModalWindow.Message
					{
						Title = "%GameSavesOverwriteTitle",
						Description = Utils.TextUtils.Localize("%GameSavesOverwriteDescription", this.saveNameTextField.Text, false),
						Buttons = new MessageBoxButton.Data[]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
							new MessageBoxButton.Data(MessageBox.Choice.Ok, () => TrySaveFileToPath(validSaveName, true), false)
						}
					});
			}
			else
			{
				TrySaveFileToPath(validSaveName, false);
			}
			ClearSaveNameTextField();
		}

		/// <summary>
		/// Hides the window whether saving succeeds or throws. With overwriteSave the old container
		/// is deleted first and the save runs later in the completion callback, outside this try
		/// block.
		/// </summary>
		private bool TrySaveFileToPath(string validSaveName, bool overwriteSave)
		{
			bool result;
			try
			{
				if (overwriteSave == true)
				{
					this.storageManagementService.DeleteStorageContainer(validSaveName).UponCompletion(delegate
					{
						this.gameSerializationService.SaveGame(validSaveName, GameSaveOptions.None);
					});
				}
				else
				{
					this.gameSerializationService.SaveGame(validSaveName, GameSaveOptions.None);
				}
				WindowsUtils.HideWindow<LoadSavesScreen>(false);
				result = true;
			}
			catch (Exception ex)
			{
				Diagnostics.LogException(ex, 0);
				WindowsUtils.HideWindow<LoadSavesScreen>(false);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The list item is removed and returned to the pool only after DeleteSave reports success;
		/// otherwise the item stays in the list.
		/// </summary>
		private bool TryDeleteSave(LoadSavesInfoItem item)
		{
			bool deleted = this.gameSerializationService.DeleteSave(item.GameSave.StorageContainerInfo.Name);
			if (deleted == false)
			{
				return false;
			}
			item.SetExpanded(false, true);
			item.Unbind();
			this.currentLoadSaveItems.Remove(item);
			this.loadSaveItemsPool.ReleaseItem(item);
			return true;
		}

		private void SortToggle_Switch(IUIToggle source, bool state)
		{
			// The toggle's array position is the rule id, which also selects its comparer.
			int rule = Array.IndexOf<IUIToggle>(this.allSortTogglesPerRule, source);
			this.currentSaveItemsSorter.PushRule(rule, state, LoadSavesScreen.ComparePerSortingRule[rule]);
			RefreshSorterStates();
			SortLoadSavesInfoItems();
		}

		/// <summary>
		/// Both cloud toggles write the same registry value, then the save directory is switched
		/// when storage is on the local drive and the list is rebuilt from it.
		/// </summary>
		private void CloudToggles_Switch(IUIToggle source, bool value)
		{
			global::Cyrotor.Framework.Application.Registry.SetValue<bool>(global::Cyrotor.Mercury.Registers.CloudRemoteStorage, value);
			IStorageManagementService service = global::Cyrotor.Framework.Services.GetService<IStorageManagementService>();
			if (service != null)
			{
				LocalDriveStorageManager localDriveStorageManager = service as LocalDriveStorageManager;
				if (localDriveStorageManager != null)
				{
					localDriveStorageManager.ChangeDirectory(global::Cyrotor.Mercury.Application.GameSaveDirectory);
				}
			}
			RefreshCloudToggles();
			// Abandons any enumeration in progress before StartLoadSavesItemRebinding starts a new
			// one.
			this.isWaitingForGameSavesBinding = false;
			this.gameSaveFilesEnumerator = null;
			RefreshLoadSaveItemsExpansion(null, false);
			ClearSaveNameTextField();
			StartLoadSavesItemRebinding();
		}

		private void SaveNameTextField_TextChange(IUITextField textField, string text)
		{
			RefreshSaveButton();
		}

		/// <summary>
		/// Validating the field saves through the same guarded path as the button.
		/// </summary>
		private void SaveNameTextField_TextValidation(IUITextField textField, string newText)
		{
			SaveUsingEnteredName(null);
		}

		private void SaveButton_LeftClick(IUIButton button)
		{
			SaveUsingEnteredName(null);
			RefreshLoadSaveItemsExpansion(null, false);
			ClearSaveNameTextField();
			// Disabled after the field is cleared; a later text change re-enables it through
			// RefreshSaveButton.
			this.saveButton.UITransform.InteractiveSelf = false;
		}

		private void MenuButton_LeftClick(IUIButton button)
		{
			WindowsUtils.HideWindow(this, false);
		}
	}
}
