/*
 * Builds the gameplay settings page once, in the PostLoad coroutine, after waiting for the
 * gameplay, tutorial and tutorial-settings services, and tears it down in PreUnload. Most rows
 * write straight to a service. The autosave count is instead held in a pending field and committed
 * only when a slider drag ends, with a confirmation when it goes down. Tutorial category toggles
 * edit a flags value on the tutorial service by OR and AND-NOT, and Refresh hides and disables the
 * autosave sliders and all tutorial rows while their master toggle is off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Diagnostics = Cyrotor.Diagnostics;

namespace Cyrotor.Mercury.UI
{
	public class GameplaySettingsGroup : SettingsPanel
	{
		public static StaticString ActivateAutoSaves = new StaticString("ActivateAutoSaves");
		public static StaticString ActivateNextArmyFocus = new StaticString("ActivateNextArmyFocus");
		public static StaticString NumberOfAutoSavesToKeep = new StaticString("NumberOfAutoSavesToKeep");
		public static StaticString AutoSaveFrequency = new StaticString("AutosaveFrequency");
		public static StaticString ChoreographyTimescale = new StaticString("ChoreographyTimescale");
		public static StaticString ActivateTutorial = new StaticString("ActivateTutorial");
		public static StaticString TutorialLevel = new StaticString("TutorialLevel");
		public static StaticString ResetTutorial = new StaticString("ResetTutorial");
		public static StaticString ActivateNarrator = new StaticString("ActivateNarrator");
		public static StaticString Calendar = new StaticString("Calendar");
		public static StaticString EdgePanningRate = new StaticString("EdgePanningRate");
		private static string categoryName = "Gameplay";

		public override string SettingCategoryName => GameplaySettingsGroup.categoryName;

		/// <summary>
		/// Filtered and sorted category list. Its index i matches
		/// tutorialCategorySettingToggles[i], which Refresh relies on when pairing each toggle with
		/// its category.
		/// </summary>
		private TutorialCategory[] tutorialCategoryValues;
		private string[] calendarValues;
		private SettingButton resetTutorialSettingButton;
		private SettingToggle linkEpicAccountSettingToggle;
		private SettingSlider numberOfAutoSavesToKeepSlider;
		private SettingSlider autoSaveFrequencySlider;
		private List<SettingToggle> tutorialCategorySettingToggles = new List<SettingToggle>();
		/// <summary>
		/// Pending value of the autosave-count slider, committed in
		/// NumberOfAutoSavesToKeepSlider_DragCompleted; it is -1 while the page is unloaded.
		/// </summary>
		private int numberOfAutoSavesToKeep = -1;
		private Helpers.GameUtils.ComparersUtils.TutorialCategoryComparer tutorialCategoryComparer = new Helpers.GameUtils.ComparersUtils.TutorialCategoryComparer();
		private IGameplaySettingsService gameplaySettingsService;
		private ITutorialService tutorialService;
		private ITutorialSettingsService tutorialSettingsService;
		private Cyrotor.Framework.DigitalDistribution.IInvitationsService invitationsService;

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			// The service waits must finish before any row is built, because every row reads its
			// initial value from one of these services.
			yield return Services.DoWaitForBindService<IGameplaySettingsService>(delegate(IGameplaySettingsService service)
			{
				gameplaySettingsService = service;
			});
			yield return Services.DoWaitForBindService<ITutorialService>(delegate(ITutorialService service)
			{
				tutorialService = service;
			});
			yield return Services.DoWaitForBindService<ITutorialSettingsService>(delegate(ITutorialSettingsService service)
			{
				tutorialSettingsService = service;
			});
			List<TutorialCategory> allCategories = new List<TutorialCategory>((TutorialCategory[])Enum.GetValues(typeof(TutorialCategory)));
			// Keeps only the categories for which FailureUtils.IsValueNotSilenced returns true,
			// then orders them with the comparer; the toggles are created in this order.
			tutorialCategoryValues = allCategories.Where(delegate(TutorialCategory category)
			{
				return FailureUtils.IsValueNotSilenced(category);
			}).ToArray();
			Array.Sort(tutorialCategoryValues, tutorialCategoryComparer);
			AddToggle(ActivateAutoSaves, gameplaySettingsService.ActivateAutoSave, delegate(bool value)
			{
				EnableAutoSave(value);
			});
			numberOfAutoSavesToKeep = gameplaySettingsService.NumberOfAutoSavesToKeep;
			// The callback only stores the pending value; nothing reaches the service until the
			// drag completes.
			numberOfAutoSavesToKeepSlider = AddSlider(NumberOfAutoSavesToKeep, 1f, 50f, 1f, SettingSlider.ShowText.Int, numberOfAutoSavesToKeep, delegate(float value)
			{
				numberOfAutoSavesToKeep = (int)value;
			}, false);
			numberOfAutoSavesToKeepSlider.DragCompleted += NumberOfAutoSavesToKeepSlider_DragCompleted;
			autoSaveFrequencySlider = AddSlider(AutoSaveFrequency, 1f, 50f, 1f, SettingSlider.ShowText.Int, gameplaySettingsService.AutoSaveFrequency, delegate(float value)
			{
				gameplaySettingsService.AutoSaveFrequency = (int)value;
			}, false);
			AddToggle(ActivateNextArmyFocus, gameplaySettingsService.ActivateNextArmyFocus, delegate(bool value)
			{
				gameplaySettingsService.ActivateNextArmyFocus = value;
			});
			AddSlider(ChoreographyTimescale, 1f, 3f, 0.5f, SettingSlider.ShowText.Float, gameplaySettingsService.ChoreographyTimescale, delegate(float value)
			{
				gameplaySettingsService.ChoreographyTimescale = value;
			}, false);
			AddToggle(ActivateNarrator, gameplaySettingsService.ActivateNarrator, delegate(bool value)
			{
				gameplaySettingsService.ActivateNarrator = value;
			});
			int calendarValuesCount;
			// Fills calendarValues by ref. The current calendar name is then preselected in the
			// drop list, and a new choice is stored back as a StaticString.
			gameplaySettingsService.FetchAllCalendarNames(ref calendarValues, out calendarValuesCount);
			AddStringsDropList(Calendar, gameplaySettingsService.CalendarDefinitionName.ToString(), calendarValues, delegate(object value)
			{
				gameplaySettingsService.CalendarDefinitionName = new StaticString((string)value);
			});
			AddToggle(ActivateTutorial, tutorialSettingsService.ActivateTutorialSetting, delegate(bool value)
			{
				EnableTutorial(value);
			});
			AddEnumDropList(TutorialLevel, tutorialService.Level, delegate(object value)
			{
				ChangeTutorialLevel((TutorialLevel)value);
			});
			// Holds the sibling index of the first category toggle. The All toggle is moved to
			// that slot, so it appears first wherever the comparer sorted it. If the first
			// toggle's index is 0, firstToggleSiblingIndex stays 0 and the next toggle's index is taken instead.
			int firstToggleSiblingIndex = 0;
			for (int categoryCount = tutorialCategoryValues.Length, i = 0; i < categoryCount; i++)
			{
				TutorialCategory tutorialCategory = tutorialCategoryValues[i];
				// The starting state is a bit test: the toggle starts checked when any bit of this
				// category is set in the service's Category.
				SettingToggle categoryToggle = AddToggle(new StaticString(tutorialCategory.ToString()), (tutorialService.Category & tutorialCategory) != 0, delegate(bool value)
				{
					AddOrRemoveTutorialCategory(tutorialCategory, value);
				});
				// Interactivity follows the master tutorial setting at build time; Refresh keeps
				// it in sync afterwards.
				categoryToggle.SetInteractive(tutorialSettingsService.ActivateTutorialSetting);
				tutorialCategorySettingToggles.Add(categoryToggle);
				if (firstToggleSiblingIndex == 0)
				{
					firstToggleSiblingIndex = categoryToggle.transform.GetSiblingIndex();
				}
				// When All is already the first toggle this move changes nothing; otherwise the
				// toggles from that slot onward each move down one position.
				if (tutorialCategory == TutorialCategory.All)
				{
					categoryToggle.transform.SetSiblingIndex(firstToggleSiblingIndex);
				}
			}
			resetTutorialSettingButton = AddButton(ResetTutorial, ResetTutorialAction);
			AddSlider(EdgePanningRate, 0f, 1f, 0.1f, SettingSlider.ShowText.Float, gameplaySettingsService.EdgePanningRate, delegate(float value)
			{
				gameplaySettingsService.EdgePanningRate = value;
			}, false);
		}

		internal override void PreUnload()
		{
			base.PreUnload();
			// Resets the pending count, then unsubscribes before nulling the slider, because the
			// unsubscription needs the live reference.
			numberOfAutoSavesToKeep = -1;
			numberOfAutoSavesToKeepSlider.DragCompleted -= NumberOfAutoSavesToKeepSlider_DragCompleted;
			numberOfAutoSavesToKeepSlider = null;
			RemoveAll();
			resetTutorialSettingButton = null;
			linkEpicAccountSettingToggle = null;
			tutorialCategorySettingToggles.Clear();
			gameplaySettingsService = null;
			tutorialService = null;
			tutorialSettingsService = null;
			invitationsService = null;
			tutorialCategoryValues = null;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The page has no reset-to-default action, so the inherited button is hidden. Rows
			// were built once in PostLoad, so the tutorial toggle and level are resynced here to
			// the current service values without sound.
			resetToDefaultButton.UITransform.VisibleSelf = false;
			GetSettingItem<SettingToggle>(ActivateTutorial).SetState(tutorialSettingsService.ActivateTutorialSetting, playSound: false);
			GetSettingItem<SettingDropList>(TutorialLevel).SelectValue(tutorialService.Level);
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Both autosave sliders are hidden and disabled together whenever autosave is off.
			bool activateAutoSave = gameplaySettingsService.ActivateAutoSave;
			numberOfAutoSavesToKeepSlider.Visible = activateAutoSave;
			numberOfAutoSavesToKeepSlider.SetInteractive(activateAutoSave);
			autoSaveFrequencySlider.Visible = activateAutoSave;
			autoSaveFrequencySlider.SetInteractive(activateAutoSave);
			bool activateTutorialSetting = tutorialSettingsService.ActivateTutorialSetting;
			SettingItem tutorialLevelItem = GetSettingItem(TutorialLevel);
			tutorialLevelItem.Visible = activateTutorialSetting;
			tutorialLevelItem.SetInteractive(activateTutorialSetting);
			// Walks the two parallel arrays by index and skips any null toggle entry.
			for (int i = 0; i < tutorialCategoryValues.Length; i++)
			{
				TutorialCategory tutorialCategory = tutorialCategoryValues[i];
				SettingToggle settingToggle = tutorialCategorySettingToggles[i];
				if (settingToggle != null)
				{
					settingToggle.Visible = activateTutorialSetting;
					settingToggle.SetInteractive(activateTutorialSetting);
					// All is checked only when Category equals All exactly, while every other
					// toggle is checked when its bits overlap Category. If Category holds only two
					// flags, for example, those two toggles show checked and All shows unchecked
					// unless All is exactly that pair.
					if (tutorialCategory == TutorialCategory.All)
					{
						settingToggle.SetState(tutorialService.Category == TutorialCategory.All, true);
					}
					else
					{
						settingToggle.SetState((tutorialService.Category & tutorialCategory) != 0, true);
					}
				}
			}
			resetTutorialSettingButton.UITransform.VisibleSelf = activateTutorialSetting;
			resetTutorialSettingButton.SetInteractive(activateTutorialSetting, UIFailureFlags.None);
		}

		private void EnableAutoSave(bool enable)
		{
			// Dirtyfy follows each write to a setting whose value decides which other rows Refresh
			// shows.
			gameplaySettingsService.ActivateAutoSave = enable;
			Dirtyfy();
		}

		private void EnableTutorial(bool enable)
		{
			tutorialSettingsService.ActivateTutorialSetting = enable;
			Dirtyfy();
		}

		private void ChangeTutorialLevel(TutorialLevel newTutorialLevel)
		{
			tutorialService.ChangeLevel(newTutorialLevel);
			Dirtyfy();
		}

		private void AddOrRemoveTutorialCategory(TutorialCategory tutorialCategory, bool add)
		{
			// Reads the current flags and adds or clears only this category's bits. With Category
			// 0b0110, adding 0b0001 gives 0b0111, and removing 0b0100 gives 0b0010.
			TutorialCategory category = tutorialService.Category;
			if (add)
			{
				tutorialService.ChangeCategory(category | tutorialCategory);
			}
			else
			{
				tutorialService.ChangeCategory(category & ~tutorialCategory);
			}
			Dirtyfy();
		}

		private void ResetTutorialAction()
		{
			// While a presentation is running, the reset goes through its tutorial controller;
			// otherwise the tutorial service resets directly.
			if (Presentation.Presentation.IsPresentationRunning)
			{
				Presentation.Presentation.PresentationTutorialController.ResetTutorials();
			}
			else
			{
				tutorialService.ResetAllTutorial();
			}
		}

		/// <summary>
		/// On a coroutine exception, logs the exception and turns LinkEpicAccount off in the
		/// service and on its toggle, with sound.
		/// </summary>
		private void ExceptionHandler(object obj, CoroutineExceptionEventArgs eventArgs)
		{
			Diagnostics.LogException(eventArgs.Exception);
			gameplaySettingsService.LinkEpicAccount = false;
			linkEpicAccountSettingToggle.SetState(state: false, playSound: true);
		}

		/// <summary>
		/// Shared by both dialog buttons and by the path with no dialog. It writes the service
		/// value and moves the slider to match with silent set, so the slider shows the committed
		/// number.
		/// </summary>
		private bool ChangeNumberOfAutoSavestoKeep(int newNumber)
		{
			gameplaySettingsService.NumberOfAutoSavesToKeep = newNumber;
			numberOfAutoSavesToKeepSlider.SetValue(newNumber, instant: false, silent: true);
			return true;
		}

		private void NumberOfAutoSavesToKeepSlider_DragCompleted()
		{
			// Nothing happens when the pending value equals the stored one. A decrease asks for
			// confirmation: with stored 10 and pending 5 the dialog opens, where Ok commits 5 and
			// Cancel rewrites 10 and moves the slider back. An increase, say to 20, is committed
			// at once.
			if (numberOfAutoSavesToKeep != gameplaySettingsService.NumberOfAutoSavesToKeep)
			{
				if (numberOfAutoSavesToKeep < gameplaySettingsService.NumberOfAutoSavesToKeep)
				{
					MessageModalWindow.ShowMessage(new MessageModalWindow.Message
					{
						Title = "%SystemSettingsNumberOfAutoSavesToKeepConfirmationTitle",
						Description = "%SystemSettingsNumberOfAutoSavesToKeepConfirmationDescription",
						Buttons = new MessageBoxButton.Data[2]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Cancel, () => ChangeNumberOfAutoSavestoKeep(gameplaySettingsService.NumberOfAutoSavesToKeep), true),
							new MessageBoxButton.Data(MessageBox.Choice.Ok, () => ChangeNumberOfAutoSavestoKeep(numberOfAutoSavesToKeep), false)
						}
					});
				}
				else
				{
					ChangeNumberOfAutoSavestoKeep(numberOfAutoSavesToKeep);
				}
			}
		}
	}
}
