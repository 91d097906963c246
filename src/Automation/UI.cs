/*
 * Test-automation helpers drive the game's UI from coroutines: they find UI components by a stamp
 * path, wait frame by frame for visibility, interactivity or presence, and simulate clicks, key
 * presses and changes to toggles, sliders and drop lists. Each lookup goes through the stamps
 * service into one shared static scratch list, so a result is read before the next lookup refills
 * it. The wait coroutines call Assert.CheckTimeout with a started timer before every frame yield.
 * The Path struct turns "stamp@tag" strings into a stamp and an optional tag. The nested static
 * classes hold the Path constants that tests pass to these helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Masks;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.Automation
{
	/// <summary>
	/// Methods starting with "Do" are coroutines; callers yield them, and the inner "yield return
	/// Do..." calls run as nested steps in order. The predicates and GetComponent helpers run
	/// synchronously within one frame.
	/// </summary>
	static class UI
	{
		/// <summary>
		/// Pause of 0.01 seconds awaited at the end of most actions, so the UI gets a short moment
		/// after each action before the next test step.
		/// </summary>
		private static float DelayAfterAction { get { return 0.01f; } }

		/// <summary>
		/// Polls IsVisible once per frame until it equals the requested state. Each poll calls
		/// GetComponent, so the path must match exactly one component, or the assertion in
		/// GetComponent is hit.
		/// </summary>
		public static IEnumerator DoWaitUntilVisible(Path showableOrComponentPath, bool visible, double timeout = 5.0d)
		{
			string message = string.Format("Waiting for '{0}' to be {1} ", showableOrComponentPath, visible ? "visible" : "invisible");
			Cyrotor.UI.Diagnostics.Log( "[AutoTests] " + message);

			Stopwatch timer = new Stopwatch();
			timer.Start();
			// Both directions use the same loop: with visible false this waits for the target to
			// be hidden.
			while (IsVisible(showableOrComponentPath) != visible)
			{
				Assert.CheckTimeout(timeout, timer, message);
				yield return null;
			}
		}

		/// <summary>
		/// Same polling pattern as DoWaitUntilVisible, but over every component with the stamp. The
		/// exit test uses AreAllVisible, which returns true for an empty match list. So waiting for
		/// visible true with nothing matching ends at once.
		/// </summary>
		public static IEnumerator DoWaitUntilAllVisible(Path showableOrComponentPath, bool visible, bool taggedOnly = false, double timeout = 2.0d) {
			string message = string.Format("Waiting for all '{0}' to be {1} ", showableOrComponentPath, visible ? "visible" : "invisible");
			Cyrotor.UI.Diagnostics.Log("[AutoTests] " + message);

			Stopwatch timer = new Stopwatch();
			timer.Start();
			while (AreAllVisible(showableOrComponentPath, taggedOnly) != visible)
			{
				Assert.CheckTimeout(timeout, timer, message);
				yield return null;
			}
		}

		/// <summary>
		/// Polls IsAnyVisible, which returns false for an empty match list. So a wait for visible
		/// false ends at once when nothing matches the stamp.
		/// </summary>
		public static IEnumerator DoWaitUntilAnyVisible(Path showableOrComponentPath, bool visible, bool taggedOnly = false, double timeout = 2.0d)
		{
			string message = string.Format("Waiting for any '{0}' to be {1} ", showableOrComponentPath, visible ? "visible" : "invisible");
			Cyrotor.UI.Diagnostics.Log( "[AutoTests] " + message);

			Stopwatch timer = new Stopwatch();
			timer.Start();
			while (IsAnyVisible(showableOrComponentPath, taggedOnly) != visible)
			{
				Assert.CheckTimeout(timeout, timer, message);
				yield return null;
			}
		}

		/// <summary>
		/// Polls CheckPath, which, unlike GetComponent, accepts any number of matches above zero
		/// and never asserts. This makes it usable before the target exists.
		/// </summary>
		public static IEnumerator DoWaitUntilFound(Path path, double timeout = 2.0d) {
			string message = string.Format("Waiting for '{0}' to be found", path );
			Cyrotor.UI.Diagnostics.Log("[AutoTests] " + message);

			Stopwatch timer = new Stopwatch();
			timer.Start();
			while( !CheckPath(path) ) {
				Assert.CheckTimeout(timeout, timer, string.Format("Waiting for '{0}' to be found.", path));
				yield return null;
			}
		}

		/// <summary>
		/// Polls IsInteractive each frame and then waits DelayAfterAction. Unlike the visibility
		/// waits, this one adds the pause once the state is reached.
		/// </summary>
		public static IEnumerator DoWaitUntilInteractive(Path interactableOrComponentPath, bool interactive, double timeout = 2.0d)
		{
			string message = string.Format("Waiting for '{0}' to be {1}.", interactableOrComponentPath, interactive ? "interactive" : "non-interactive");
			Cyrotor.UI.Diagnostics.Log( "[AutoTests] " + message);

			// The result is discarded. The call asserts up front that the path resolves to exactly
			// one component before polling starts.
			GetComponent<IUIInteractable>(interactableOrComponentPath);

			Stopwatch timer = new Stopwatch();
			timer.Start();
			while (IsInteractive(interactableOrComponentPath) != interactive)
			{
				Assert.CheckTimeout(timeout, timer, message);
				yield return null;
			}

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Resolves the path to exactly one interactable, then performs the click through
		/// DoClickOnInternal.
		/// </summary>
		public static IEnumerator DoClickOn(Path interactablePath, MouseButton mouseButton = MouseButton.Left)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Clicking on '{0}' with mouse button '{1}'.", interactablePath, mouseButton);

			IUIInteractable interactable = GetComponent<IUIInteractable>(interactablePath);
			yield return DoClickOnInternal(interactable, mouseButton);
		}

		/// <summary>
		/// Overload for an interactable already in hand, so no stamp lookup is done. The ToString
		/// call dereferences the argument before any other check.
		/// </summary>
		public static IEnumerator DoClickOn(IUIInteractable interactable, MouseButton mouseButton = MouseButton.Left)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Clicking on '{0}' with mouse button '{1}'.", interactable.ToString(), mouseButton);

			yield return DoClickOnInternal(interactable, mouseButton);
		}

		/// <summary>
		/// Clicks the control and then waits, with the given timeout, for the other path to become
		/// visible. The click itself has no timeout; only the visibility wait does.
		/// </summary>
		public static IEnumerator DoClickToShow(Path interactablePath, Path showableOrTransformPath, double timeout = 2.0d)
		{
			yield return DoClickOn(interactablePath);
			yield return DoWaitUntilVisible(showableOrTransformPath, true, timeout);
		}

		/// <summary>
		/// Sends a key-down event through the windows service, waits one frame, then sends the
		/// matching key-up with the same key code. Splitting the two events across frames keeps the
		/// press and the release from being handled in the same frame.
		/// </summary>
		public static IEnumerator DoPressKey(KeyCode keyCode)
		{
			IUIWindowsService uiWindowsService = Services.GetService<IUIWindowsService>();

			// Mimic external input (otherwise the window's clauses will prevent the event from being sent, e.g. MainMenu/Window)
			InputEvent keyDown = new InputEvent(InputEvent.EventType.KeyDown, keyCode, 0);
			uiWindowsService.CatchInputEvent(ref keyDown);

			yield return null;

			// Mimic external input (otherwise the window's clauses will prevent the event from being sent, e.g. MainMenu/Window)
			InputEvent keyUp = new InputEvent(InputEvent.EventType.KeyUp, keyCode, 0);
			uiWindowsService.CatchInputEvent(ref keyUp);

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Sets a toggle by clicking only when its state differs. The interactive assertion runs
		/// even when no click is needed. For example, a toggle already on and asked for true gets
		/// no click, but still waits DelayAfterAction.
		/// </summary>
		public static IEnumerator DoChangeToggleState(Path togglePath, bool newValue)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Changing toggle '{0}' state to '{1}'.", togglePath, newValue);

			IUIToggle toggle = GetComponent<IUIToggle>(togglePath);
			Assert.IsTrue(toggle.IsInteractive, "Cannot change toggle '{0}' state because it is not interactive.", toggle);

			if (toggle.State != newValue)
			{
				yield return DoClickOn(togglePath);
			}

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Clicks twice: the first click must flip the state and the second must bring it back to
		/// the starting value. Each click goes through DoClickOnInternal, which checks
		/// interactivity and on-screen position.
		/// </summary>
		public static IEnumerator DoCycleThroughToggleStates(Path togglePath)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Cycling through toggle '{0}' states...", togglePath);

			IUIToggle toggle = GetComponent<IUIToggle>(togglePath);

			bool originalState = toggle.State;

			yield return DoClickOn(togglePath);
			Assert.IsTrue(toggle.State != originalState);

			yield return DoClickOn(togglePath);
			Assert.IsTrue(toggle.State == originalState);
		}

		/// <summary>
		/// Sets the slider value directly through SetCurrentValue rather than simulating pointer
		/// input. Only interactivity is asserted; the value is not checked against the slider's
		/// range here.
		/// </summary>
		public static IEnumerator DoChangeSliderValue(Path sliderPath, float newValue)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Changing slider '{0}' value to '{1}'", sliderPath, newValue);

			IUISlider slider = GetComponent<IUISlider>(sliderPath);
			Assert.IsTrue(slider.IsInteractive, "Cannot change slider '{0}' value because it is not interactive.", slider);

			slider.SetCurrentValue(newValue, false, false);

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Visits at most maxChangesCount evenly spaced values from Min, then Max, then restores
		/// the starting value.
		/// </summary>
		public static IEnumerator DoCycleThroughSliderValues(Path sliderPath, int maxChangesCount = 5)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Cycling through slider '{0}' values...", sliderPath);

			IUISlider slider = GetComponent<IUISlider>(sliderPath);

			float originalValue = slider.CurrentValue;

			float currentValue = originalValue;

			// The number of steps is the range divided by Step, truncated toward zero.
			int changesCount = (int)((slider.Max - slider.Min) / slider.Step);
			float step = slider.Step;
			// When the range holds too many steps, the range is split into maxChangesCount equal
			// steps instead. For example, Min 0, Max 100, Step 10 gives 10 steps, which is more
			// than 5. The cap then gives step 20 and the values 0, 20, 40, 60, 80, followed by 100
			// and the original value. With Min 0, Max 4, Step 1 the count stays 4 and the values
			// are 0, 1, 2, 3, then 4.
			if (changesCount > maxChangesCount)
			{
				changesCount = maxChangesCount;
				step = (slider.Max - slider.Min) / maxChangesCount;
			}

			for (int i=0 ; i<changesCount ; ++i)
			{
				// Each value is computed from Min rather than accumulated, so rounding does not
				// add up across iterations.
				currentValue = slider.Min + (i * step);
				yield return DoChangeSliderValue(sliderPath, currentValue);
			}

			// The loop stops below Max, so Max is set separately to make sure the top of the range
			// is visited.
			yield return DoChangeSliderValue(sliderPath, slider.Max);

			yield return DoChangeSliderValue(sliderPath, originalValue);
		}

		/// <summary>
		/// Selects a drop-list entry by index. Valid indexes run from -1 to EntriesCount - 1. For
		/// example, with 3 entries the values -1, 0, 1 and 2 pass, and 3 hits the upper-bound
		/// assertion.
		/// </summary>
		public static IEnumerator DoChangeDropListIndex(Path dropListPath, int newIndex)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Changing droplist '{0}' index to '{1}'", dropListPath, newIndex);

			IUIDropList dropList = GetComponent<IUIDropList>(dropListPath);

			Assert.IsTrue(dropList.IsInteractive, "Cannot change droplist '{0}' index because it is not interactive.", dropList);
			Assert.IsTrue(newIndex >= -1, "Cannot change droplist '{0}' index to '{1}' because it is lower than -1.", dropList, newIndex);
			Assert.IsTrue(newIndex < dropList.EntriesCount, "Cannot change droplist '{0}' index to '{1}' because it only has {2} entries.", dropList, newIndex, dropList.EntriesCount);

			// An index of -1 is allowed but clears the selection, so a warning is logged before it
			// is applied.
			if (newIndex == -1)
			{
				Cyrotor.UI.Diagnostics.LogWarning("Changing droplist '{0}' index to '-1' will cancel any selection, unexpected results may occur.", dropList);
			}

			dropList.SelectIndex(newIndex, false, true);

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Selects by entry object instead of index. Null is accepted and clears the selection,
		/// with a warning. An entry missing from the list gets no check here.
		/// </summary>
		public static IEnumerator DoChangeDropListEntry(Path dropListPath, object newEntry)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Changing droplist '{0}' entry to '{1}'", dropListPath, newEntry);

			IUIDropList dropList = GetComponent<IUIDropList>(dropListPath);

			Assert.IsTrue(dropList.IsInteractive, "Cannot change droplist '{0}' index because it is not interactive.", dropList);

			if (newEntry == null)
			{
				Cyrotor.UI.Diagnostics.LogWarning("Changing droplist '{0}' entry to 'null' will cancel any selection, unexpected results may occur.", dropList);
			}

			dropList.SelectEntry(newEntry, false, true);

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// Selects every index in turn, then restores the index that was selected at the start. If
		/// nothing was selected (-1), the restore goes through the -1 path of DoChangeDropListIndex
		/// and logs its warning.
		/// </summary>
		public static IEnumerator DoCycleThroughDropListValues(Path dropListPath)
		{
			Cyrotor.UI.Diagnostics.Log("[AutoTests] Cycling through droplist '{0}' entries...", dropListPath);

			IUIDropList dropList = GetComponent<IUIDropList>(dropListPath);

			int originalIndex = dropList.SelectedIndex;

			// The count is read once, before the loop, so it is not re-read while selections
			// change.
			int dropListEntriesCount = dropList.EntriesCount;
			for (int i = 0; i < dropListEntriesCount; ++i)
			{
				yield return DoChangeDropListIndex(dropListPath, i);
			}

			yield return DoChangeDropListIndex(dropListPath, originalIndex);
		}

		/// <summary>
		/// Simulates a click on the interactable's centre. The centre is taken from the global
		/// rect, converted to screen coordinates through the main fullscreen view, and asserted to
		/// lie on screen. A mouse-down is sent, one frame passes, then a mouse-up is sent at the
		/// same position.
		/// </summary>
		private static IEnumerator DoClickOnInternal(IUIInteractable interactable, MouseButton mouseButton = MouseButton.Left)
		{
			Assert.IsTrue(interactable.IsInteractive, "Cannot click on interactable '{0}' because it is not interactive.", interactable);

			Vector2 interactableCenter = interactable.GetUITransform().GlobalRect.center;

			// This conversion is repeated inside IsCenterOnScreen. The result here is used for the
			// error message and for both events.
			Vector2 interactableCenterScreenPosition = UIHierarchyManager.Instance.MainFullscreenView.StandardizedPositionToScreenPosition(interactableCenter);
			Assert.IsTrue(IsCenterOnScreen(interactable), "Cannot click on interactable '{0}' because its center ({1},{2}) is not inside the screen.",
				interactable, interactableCenterScreenPosition.x, interactableCenterScreenPosition.y);

			InputEvent mouseDown = new InputEvent(InputEvent.EventType.MouseDown, mouseButton, 0);
			interactable.TryCatchEvent(ref mouseDown, interactableCenterScreenPosition);

			yield return null;

			// The mouse-up is skipped when the interactable stopped being interactive during the
			// frame after mouse-down, so only the press is delivered in that case.
			if (interactable.IsInteractive)
			{
				InputEvent mouseUp = new InputEvent(InputEvent.EventType.MouseUp, mouseButton, 0);
				interactable.TryCatchEvent(ref mouseUp, interactableCenterScreenPosition);
			}

			yield return Coroutine.DoWaitForSeconds(DelayAfterAction);
		}

		/// <summary>
		/// True when the runtime service's state machine is currently in RuntimeState_InGame. The
		/// service is looked up again on every read.
		/// </summary>
		internal static bool IsInGame => Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState is RuntimeState_InGame;

		/// <summary>
		/// Resolved from Services on every access rather than cached.
		/// </summary>
		private static IUIStampsService StampsService => Services.GetService<IUIStampsService>();

		/// <summary>
		/// Shared scratch list used by GetComponent, GetComponents and CheckPath. Each of these
		/// clears it before filling it. GetComponents copies what it needs into a new list, while
		/// GetComponent returns an element of it directly.
		/// </summary>
		private static List<UIComponent> tmpComponentsList = new List<UIComponent>();

		/// <summary>
		/// Scratch buffer that lists every match for the duplicate-match assertion message.
		/// </summary>
		private static StringBuilder tmpStringBuilder = new StringBuilder();

		/// <summary>
		/// Returns the single component that the stamp, and the tag when one is set, resolve to.
		/// Zero matches or more than one trip an assertion. The match is cast with "as", so a
		/// component that is not a T comes back as null rather than throwing.
		/// </summary>
		internal static T GetComponent<T>(Path path) where T : class
		{
			tmpComponentsList.Clear();
			// A path without "@" has an empty tag and is searched by stamp alone. Otherwise both
			// stamp and tag must match.
			if (path.Tag == StaticString.Empty)
			{
				StampsService.FindStamps(path.Stamp, ref tmpComponentsList);
			}
			else
			{
				StampsService.FindStamps(path.Stamp, path.Tag, ref tmpComponentsList);
			}

			Assert.IsFalse(tmpComponentsList.Count == 0, "Couldn't find any component '{1}' at path '{2}'.", tmpComponentsList.Count, typeof(T), path);
			// The list of matches is built only when there are duplicates, to fill the {3} slot of
			// the assertion message below.
			if(tmpComponentsList.Count > 1)
			{
				tmpStringBuilder.Clear();
				for(int i = 0; i < tmpComponentsList.Count; i++)
				{
					tmpStringBuilder.AppendLine();
					tmpStringBuilder.Append(tmpComponentsList[i]);
				}
			}

			Assert.IsFalse(tmpComponentsList.Count > 1, "Found {0} components '{1}' at path '{2}', expected one: {3}", tmpComponentsList.Count, typeof(T), path, tmpStringBuilder);
			return tmpComponentsList[0] as T;
		}

		/// <summary>
		/// Returns every component with the path's stamp; the search uses only the stamp. With
		/// taggedOnly, components whose stamp has no tags are left out. Each entry is cast with
		/// "as", so entries that are not a T are added as null. Returns an empty list when nothing
		/// matches.
		/// </summary>
		internal static List<T> GetComponents<T>(Path path, bool taggedOnly = false) where T : class
		{
			tmpComponentsList.Clear();
			StampsService.FindStamps(path.Stamp, ref tmpComponentsList);

			int componentsCount = tmpComponentsList.Count;
			List<T> componentsList = new List<T>(componentsCount);

			for (int i = 0; i < componentsCount; ++i)
			{
				if (!taggedOnly || tmpComponentsList[i].Stamp.HasTags())
				{
					T component = tmpComponentsList[i] as T;
					componentsList.Add(component);
				}
			}

			return componentsList;
		}

		/// <summary>
		/// Same search as GetComponent, but it only reports whether at least one match exists and
		/// never asserts. Because of this, DoWaitUntilFound can poll it safely.
		/// </summary>
		internal static bool CheckPath( Path path ) {
			tmpComponentsList.Clear();
			if (path.Tag == StaticString.Empty)
			{
				StampsService.FindStamps(path.Stamp, ref tmpComponentsList);
			}
			else
			{
				StampsService.FindStamps(path.Stamp, path.Tag, ref tmpComponentsList);
			}

			return tmpComponentsList.Count > 0;
		}

		/// <summary>
		/// A component carrying a UIAbstractShowable counts as visible only in the Shown state. For
		/// example, a showable that is still transitioning is not yet visible. Without a showable,
		/// the transform's global visibility decides.
		/// </summary>
		internal static bool IsVisible(Path showableOrComponentPath)
		{
			UIComponent uiComponent = GetComponent<UIComponent>(showableOrComponentPath);

			UIAbstractShowable showable = uiComponent.GetComponent<UIAbstractShowable>();
			if (showable != null)
			{
				return showable.Visibility == UIAbstractShowable.VisibilityState.Shown;
			}

			return uiComponent.UITransform.VisibleGlobally;
		}

		/// <summary>
		/// Applies the same per-component rule as IsVisible and stops at the first component that
		/// is not visible. The loop never runs for an empty list, so the result is true.
		/// </summary>
		internal static bool AreAllVisible(Path showableOrComponentPath, bool taggedOnly = false)
		{
			List<UIComponent> componentsList = GetComponents<UIComponent>(showableOrComponentPath, taggedOnly);

			int componentsCount = componentsList.Count;
			for (int i = 0; i < componentsCount; ++i)
			{
				UIAbstractShowable showable = componentsList[i].GetComponent<UIAbstractShowable>();
				if (showable != null)
				{
					if (showable.Visibility != UIAbstractShowable.VisibilityState.Shown)
					{
						return false;
					}
				}
				else
				{
					if (!componentsList[i].UITransform.VisibleGlobally)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Applies the same per-component rule and returns at the first visible component. An empty
		/// list gives false.
		/// </summary>
		internal static bool IsAnyVisible(Path showableOrComponentPath, bool taggedOnly = false)
		{
			List<UIComponent> componentsList = GetComponents<UIComponent>(showableOrComponentPath, taggedOnly);

			int componentsCount = componentsList.Count;
			for (int i = 0; i < componentsCount; ++i)
			{
				UIAbstractShowable showable = componentsList[i].GetComponent<UIAbstractShowable>();
				if (showable != null)
				{
					if (showable.Visibility == UIAbstractShowable.VisibilityState.Shown)
					{
						return true;
					}
				}
				else
				{
					if (componentsList[i].UITransform.VisibleGlobally)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the component's own IUIInteractable state when it has one. Otherwise it falls back
		/// to whether the transform is interactive globally.
		/// </summary>
		internal static bool IsInteractive(Path interactableOrComponentPath)
		{
			UIComponent uiComponent = GetComponent<UIComponent>(interactableOrComponentPath);

			IUIInteractable interactable = uiComponent.GetComponent<IUIInteractable>();
			if (interactable != null)
			{
				return interactable.IsInteractive;
			}

			return uiComponent.UITransform.InteractiveGlobally;
		}

		/// <summary>
		/// The bounds are inclusive on all four sides. For example, on a 1920 by 1080 screen a
		/// centre at (1920, 540) counts as on screen, while (-1, 540) does not.
		/// </summary>
		internal static bool IsCenterOnScreen(IUIInteractable interactable)
		{
			Vector2 interactableCenter = interactable.GetUITransform().GlobalRect.center;
			Vector2 interactableCenterScreenPosition = UIHierarchyManager.Instance.MainFullscreenView.StandardizedPositionToScreenPosition(interactableCenter);

			return (interactableCenterScreenPosition.x >= 0) && (interactableCenterScreenPosition.y >= 0) && (interactableCenterScreenPosition.x <= Screen.width) && (interactableCenterScreenPosition.y <= Screen.height);
		}

		/// <summary>
		/// Walks from the interactable's transform up through every parent. It returns true at the
		/// first UIRectMask that does not contain the centre, and false after passing the root (a
		/// null parent).
		/// </summary>
		internal static bool IsCenterMasked(IUIInteractable interactable)
		{
			Vector2 interactableCenter = interactable.GetUITransform().GlobalRect.center;

			UITransform curTransform = interactable.GetUITransform();
			while (curTransform != null)
			{
				UIRectMask rectMask = curTransform.GetComponent<UIRectMask>();
				if (rectMask != null && !rectMask.Contains(interactableCenter))
				{
					return true;
				}

				curTransform = curTransform.UITransform.Parent;
			}

			return false;
		}

		/// <summary>
		/// Path constants for the tooltip window.
		/// </summary>
		internal static class Tooltip
		{
			public static Path Window = "Tooltip/Window";
		}

		/// <summary>
		/// Main-menu paths. Every constant here has no "@", so each lookup goes by stamp alone and
		/// must match exactly one component for GetComponent.
		/// </summary>
		internal static class MainMenu
		{
			public static Path Window = "MainMenu/Window";

			public static Path PlayToggle = "MainMenu/PlayToggle";

			public static Path ProfileButton = "MainMenu/ProfileButton";
			public static Path ContinueButton = "MainMenu/ContinueButton";
			public static Path SystemSettingsButton = "MainMenu/SystemSettingsButton";
			public static Path CreditsButton = "MainMenu/CreditsButton";
			public static Path ExitToDesktopButton = "MainMenu/ExitToDesktopButton";

			/// <summary>
			/// Paths within the main menu's play panel.
			/// </summary>
			public static class Play
			{
				public static Path Panel = "MainMenu/Play/Panel";
				public static Path ContinueButton = "MainMenu/Play/ContinueButton";
				public static Path NewGameButton = "MainMenu/Play/NewGameButton";
				public static Path LoadButton = "MainMenu/Play/LoadButton";
				public static Path MultiplayerButton = "MainMenu/Play/MultiplayerButton";
			}
		}
		/// <summary>
		/// Paths for the scenario menu.
		/// </summary>
		internal static class ScenarioMenu
		{
			public static Path Window = "ScenarioMenu/Window";

			public static Path StartScenarioButton = "ScenarioMenu/StartScenarioButton";
			public static Path SystemSettingsButton = "ScenarioMenu/SystemSettingsButton";
			public static Path LoadPreviousButton = "ScenarioMenu/LoadPreviousButton";
			public static Path ExitToDesktopButton = "ScenarioMenu/ExitToDesktopButton";
		}

		/// <summary>
		/// All buttons share the stamp "MessageBox/Buttons" and are told apart by the tag after
		/// "@". For example, "MessageBox/Buttons@Ok" parses to stamp "MessageBox/Buttons" and tag
		/// "Ok".
		/// </summary>
		internal static class MessageBox
		{
			public static Path Window = "MessageBox/Window";

			public static Path OKButton = "MessageBox/Buttons@Ok";
			public static Path CancelButton = "MessageBox/Buttons@Cancel";
			public static Path YesButton = "MessageBox/Buttons@Yes";
			public static Path NoButton = "MessageBox/Buttons@No";
			public static Path KeepDuplicatesButton = "MessageBox/Buttons@KeepDuplicates";
			public static Path ReplaceDuplicatesButton = "MessageBox/Buttons@ReplaceDuplicates";
		}

		/// <summary>
		/// The field is named Window, but its stamp ends in "Screen".
		/// </summary>
		internal static class NewGame
		{
			public static Path Window = "NewGame/Screen";
		}

		/// <summary>
		/// BoardHeader and BoardLine are untagged stamps. When several lines exist, only
		/// GetComponents, AreAllVisible and IsAnyVisible handle them without a duplicate assertion.
		/// </summary>
		internal static class JoinGame
		{
			public static Path Screen = "JoinGame/Screen";
			public static Path BackButton = "JoinGame/BackButton";
			public static Path RefreshButton = "JoinGame/RefreshButton";
			public static Path JoinButton = "JoinGame/JoinButton";
			public static Path BoardHeader = "JoinGame/BoardHeader";
			public static Path BoardLine = "JoinGame/BoardLine";
		}

		/// <summary>
		/// Paths for the game-saves window. BoardLine is untagged, as in JoinGame.
		/// </summary>
		internal static class GameSaves
		{
			public static Path Window = "GameSaves/Window";
			public static Path CloseButton = "GameSaves/CloseButton";

			public static Path DeleteButton = "GameSaves/DeleteButton";
			public static Path SaveButton = "GameSaves/SaveButton";
			public static Path LoadButton = "GameSaves/LoadButton";
			public static Path BoardHeader = "GameSaves/BoardHeader";
			public static Path BoardLine = "GameSaves/BoardLine";
		}

		/// <summary>
		/// Paths for the profile screen.
		/// </summary>
		internal static class ProfileScreen
		{
			public static Path Window = "ProfileScreen/Window";
			public static Path MainMenuButton = "ProfileScreen/MainMenuButton";
			public static Path AvatarEditorButton = "ProfileScreen/AvatarEditorButton";
		}

		/// <summary>
		/// Tagged paths such as Window pin one component. The All* paths and SettingItem have no
		/// tag, so they match every component with that stamp and suit the multi-component helpers.
		/// </summary>
		internal static class AvatarEditor
		{
			public static Path Window = "AvatarEditor/Window@ProfileScreen";
			public static Path SettingGroupsTable = "AvatarEditor/SettingGroupsTable@ProfileScreen";
			public static Path SettingItem = "AvatarEditor/SettingItem";
			public static Path ResetButton = "AvatarEditor/ResetButton@ProfileScreen";
			public static Path SaveButton = "AvatarEditor/SaveButton@ProfileScreen";

			public static Path AllTabs = "AvatarEditor/Tab";
			public static Path AllSettingGroups = "AvatarEditor/SettingGroup";
			public static Path AllSettingItems = "AvatarEditor/SettingItem";

			/// <summary>
			/// Preset paths. Item has no tag, unlike Tab and Group.
			/// </summary>
			public static class Presets
			{
				public static Path Tab = "AvatarEditor/PresetTab@ProfileScreen";
				public static Path Group = "AvatarEditor/PresetGroup@ProfileScreen";
				public static Path Item = "AvatarEditor/PresetItem";
			}

			/// <summary>
			/// Each tab or setting group is picked out of a shared stamp by its tag.
			/// </summary>
			public static class Identity
			{
				public static Path Tab = "AvatarEditor/Tab@AvatarEditorTabIdentity";
				public static Path SkinColorColorSettingGroup = "AvatarEditor/SettingGroup@SkinColor";
				public static Path BodySettingGroup = "AvatarEditor/SettingGroup@Body";
				public static Path PersonalitySettingGroup = "AvatarEditor/SettingGroup@Personality";
			}

			/// <summary>
			/// Hair tab paths, tagged per setting group.
			/// </summary>
			public static class Hair
			{
				public static Path Tab = "AvatarEditor/Tab@AvatarEditorTabHair";
				public static Path HairColorSettingGroup = "AvatarEditor/SettingGroup@HairColor";
				public static Path HaircutSettingGroup = "AvatarEditor/SettingGroup@Haircut";
				public static Path FaceScarsSettingGroup = "AvatarEditor/SettingGroup@FaceScars";
				public static Path FaceAgeSettingGroup = "AvatarEditor/SettingGroup@FaceAge";
			}

			/// <summary>
			/// Face tab paths, tagged per setting group.
			/// </summary>
			public static class Face
			{
				public static Path Tab = "AvatarEditor/Tab@AvatarEditorTabFace";
				public static Path EyeColorSettingGroup = "AvatarEditor/SettingGroup@EyeColor";
				public static Path FaceSkinSettingGroup = "AvatarEditor/SettingGroup@FaceSkin";
				public static Path FaceSettingGroup = "AvatarEditor/SettingGroup@Face";
				public static Path EyesSettingGroup = "AvatarEditor/SettingGroup@Eyes";
				public static Path NoseSettingGroup = "AvatarEditor/SettingGroup@Nose";
				public static Path MouthSettingGroup = "AvatarEditor/SettingGroup@Mouth";
			}

			/// <summary>
			/// Hairiness tab paths, tagged per setting group.
			/// </summary>
			public static class Hairiness
			{
				public static Path Tab = "AvatarEditor/Tab@AvatarEditorTabHairiness";
				public static Path HairinessColorSettingGroup = "AvatarEditor/SettingGroup@HairinessColor";
				public static Path BeardMorphSettingGroup = "AvatarEditor/SettingGroup@BeardMorph";
				public static Path BrowSettingGroup = "AvatarEditor/SettingGroup@Brow";
			}

			/// <summary>
			/// Costume tab paths.
			/// </summary>
			public static class Costume
			{
				public static Path Tab = "AvatarEditor/Tab@AvatarEditorTabCostume";
				public static Path CostumeColorSettingGroup = "AvatarEditor/SettingGroup@CostumeColor";
			}
		}

		/// <summary>
		/// Setting items all share the stamp "SystemSettings/SettingItem" and differ only by tag. A
		/// two-state setting has separate On and Off paths, each its own tagged item.
		/// </summary>
		internal static class SystemSettings
		{
			public static Path Window = "SystemSettings/Window";
			public static Path CloseButton = "SystemSettings/CloseButton";
			public static Path DefaultButton = "SystemSettings/DefaultButton";

			/// <summary>
			/// Display tab paths and its tagged setting items.
			/// </summary>
			public static class Display
			{
				public static Path Tab = "SystemSettings/Display/Tab";
				public static Path Panel = "SystemSettings/Display/Panel";

				public static Path DisplayModeDropList = "SystemSettings/SettingItem@DisplayDisplayModeDropList";
				public static Path ResolutionDropList = "SystemSettings/SettingItem@DisplayResolutionDropList";
				public static Path QualityLevelDropList = "SystemSettings/SettingItem@DisplayQualityLevelDropList";
				public static Path ActivateMaxFrameRateToggleOn = "SystemSettings/SettingItem@DisplayActivateMaxFrameRateToggleOn";
				public static Path ActivateMaxFrameRateToggleOff = "SystemSettings/SettingItem@DisplayActivateMaxFrameRateToggleOff";
				public static Path VSyncToggleOff = "SystemSettings/SettingItem@DisplayVSyncToggleOff";
				public static Path VSyncToggleOn = "SystemSettings/SettingItem@DisplayVSyncToggleOn";
				public static Path LockCursorToggleOff = "SystemSettings/SettingItem@DisplayLockCursorToggleOff";
				public static Path LockCursorToggleOn = "SystemSettings/SettingItem@DisplayLockCursorToggleOn";
			}

			/// <summary>
			/// Audio tab paths. The sliders suit DoChangeSliderValue and
			/// DoCycleThroughSliderValues, and the drop list suits the drop-list helpers.
			/// </summary>
			public static class Audio
			{
				public static Path Tab = "SystemSettings/Audio/Tab";
				public static Path Panel = "SystemSettings/Audio/Panel";

				public static Path MasterEnabledToggleOff = "SystemSettings/SettingItem@AudioMasterEnabledToggleOff";
				public static Path MasterEnabledToggleOn = "SystemSettings/SettingItem@AudioMasterEnabledToggleOn";
				public static Path MasterVolumeSlider = "SystemSettings/SettingItem@AudioMasterVolumeSlider";
				public static Path MusicVolumeSlider = "SystemSettings/SettingItem@AudioMusicVolumeSlider";
				public static Path SFXVolumeSlider = "SystemSettings/SettingItem@AudioSFXVolumeSlider";
				public static Path GUIVolumeSlider = "SystemSettings/SettingItem@AudioGUIVolumeSlider";
				public static Path MuteWhenLostFocusToggleOff = "SystemSettings/SettingItem@AudioMuteWhenLostFocusToggleOff";
				public static Path MuteWhenLostFocusToggleOn = "SystemSettings/SettingItem@AudioMuteWhenLostFocusToggleOn";
				public static Path MusicIntervalDurationSlider = "SystemSettings/SettingItem@AudioMusicIntervalDurationSlider";
				public static Path HeadphoneModeToggleOff = "SystemSettings/SettingItem@AudioHeadphoneModeToggleOff";
				public static Path HeadphoneModeToggleOn = "SystemSettings/SettingItem@AudioHeadphoneModeToggleOn";
				public static Path SpeakerConfigurationDropList = "SystemSettings/SettingItem@AudioSpeakerConfigurationDropList";
			}

			/// <summary>
			/// The field name VisualTimeScaleSlider and its tag differ; the lookup uses the tag
			/// "GameplayChoreographyTimescaleSlider".
			/// </summary>
			public static class Gameplay
			{
				public static Path Tab = "SystemSettings/Gameplay/Tab";
				public static Path Panel = "SystemSettings/Gameplay/Panel";

				public static Path ActivateAutoSavesToggleOff = "SystemSettings/SettingItem@GameplayActivateAutoSavesToggleOff";
				public static Path ActivateAutoSavesToggleOn = "SystemSettings/SettingItem@GameplayActivateAutoSavesToggleOn";
				public static Path NumberOfAutoSavesToKeepSlider = "SystemSettings/SettingItem@GameplayNumberOfAutoSavesToKeepSlider";
				public static Path VisualTimeScaleSlider = "SystemSettings/SettingItem@GameplayChoreographyTimescaleSlider";
			}

			/// <summary>
			/// UI tab paths. This nested class named UI sits inside the outer UI class, so inside
			/// SystemSettings the name refers to this one.
			/// </summary>
			public static class UI
			{
				public static Path Tab = "SystemSettings/UI/Tab";
				public static Path Panel = "SystemSettings/UI/Panel";

				public static Path LanguageDropList = "SystemSettings/SettingItem@UILanguageDropList";
				public static Path ShowSubtitlesToggleOff = "SystemSettings/SettingItem@UIShowSubtitlesToggleOff";
				public static Path ShowSubtitlesToggleOn = "SystemSettings/SettingItem@UIShowSubtitlesToggleOn";
				public static Path ShowClockToggleOff = "SystemSettings/SettingItem@UIShowClockToggleOff";
				public static Path ShowClockToggleOn = "SystemSettings/SettingItem@UIShowClockToggleOn";
				public static Path ClockFormat = "SystemSettings/SettingItem@UIClockFormatDropList";
				public static Path InterfaceScaleSlider = "SystemSettings/SettingItem@UIInterfaceScaleSlider";
				public static Path StylesheetDropList = "SystemSettings/SettingItem@UIStylesheetDropList";
				public static Path AnimateBackgroundsToggleOff = "SystemSettings/SettingItem@UIAnimateBackgroundsToggleOff";
				public static Path AnimateBackgroundsToggleOn = "SystemSettings/SettingItem@UIAnimateBackgroundsToggleOn";
				public static Path BackgroundsContrastSlider = "SystemSettings/SettingItem@UIBackgroundsContrastSlider";
			}

			/// <summary>
			/// Only the tab and panel are listed for this page.
			/// </summary>
			public static class MouseKeyboard
			{
				public static Path Tab = "SystemSettings/MouseKeyboard/Tab";
				public static Path Panel = "SystemSettings/MouseKeyboard/Panel";
			}

			/// <summary>
			/// Only the tab and panel are listed for this page.
			/// </summary>
			public static class Gamepad
			{
				public static Path Tab = "SystemSettings/Gamepad/Tab";
				public static Path Panel = "SystemSettings/Gamepad/Panel";
			}

			/// <summary>
			/// Only the tab and panel are listed for this page.
			/// </summary>
			public static class Accessibility
			{
				public static Path Tab = "SystemSettings/Accessibility/Tab";
				public static Path Panel = "SystemSettings/Accessibility/Panel";
			}
		}

		/// <summary>
		/// Paths for the end-turn window.
		/// </summary>
		internal static class EndTurn
		{
			public static Path Window = "EndTurn/Window";
			public static Path MajorButton = "EndTurn/MajorButton";
			public static Path MainButton = "EndTurn/MainButton";

			public static Path FimsSwitchToggle = "EndTurn/FimsSwitchToggle";
			public static Path GridSwitchToggle = "EndTurn/GridSwitchToggle";
		}

		/// <summary>
		/// Paths for the pause menu.
		/// </summary>
		internal static class PauseMenu
		{
			public static Path Window = "PauseMenu/Window";
			public static Path ResumeButton = "PauseMenu/ResumeButton";
			public static Path SaveButton = "PauseMenu/SaveButton";
			public static Path LoadButton = "PauseMenu/LoadButton";
			public static Path SystemSettingsButton = "PauseMenu/SystemSettingsButton";
			public static Path QuitToMainMenuButton = "PauseMenu/QuitToMainMenuButton";
			public static Path ExitToDesktopButton = "PauseMenu/ExitToDesktopButton";
		}

		/// <summary>
		/// Lookup key for the stamps service. Stamp is always set, while Tag is StaticString.Empty
		/// when the string had no "@". The implicit conversion lets the constants above be written
		/// as plain strings.
		/// </summary>
		internal struct Path
		{
			public StaticString Stamp;

			public StaticString Tag;

			/// <summary>
			/// Splits the string on "@". One part gives a stamp with no tag. Two parts give stamp
			/// and tag. Three or more parts (two or more "@") log an error and return a path with
			/// both fields empty.
			/// </summary>
			public static implicit operator Path(string path)
			{
				string[] substrings = path.Split('@');
				if (substrings.Length == 1)
				{
					return new Path()
					{
						Stamp = new StaticString(path),
						Tag = StaticString.Empty,
					};
				}
				else if (substrings.Length == 2)
				{
					return new Path()
					{
						Stamp = new StaticString(substrings[0]),
						Tag = new StaticString(substrings[1]),
					};
				}

				Diagnostics.LogError("Found more than one '@' in the stamp '{0}'", path);
				return new Path()
				{
					Stamp = StaticString.Empty,
					Tag = StaticString.Empty,
				};
			}

			/// <summary>
			/// Rebuilds the "stamp@tag" form, or just the stamp when the tag is empty, so log and
			/// assertion messages show the same text that was parsed.
			/// </summary>
			public override string ToString()
			{
				if (Tag == StaticString.Empty)
				{
					return Stamp.ToString();
				}

				return Stamp.ToString() + "@" + Tag.ToString();
			}
		}
	}
}
