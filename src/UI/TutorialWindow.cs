/*
 * Displays the current top tutorial element from PresentationTutorialController as a text box plus
 * highlight overlays attached to UI components that UIStampsManager finds by stamp and tags.
 * Refresh rebuilds the highlight list for the element's UITargets, reusing pooled instances by
 * prefab Guid, and moves a three-state status from Inactive to Activating to Active. Stamp events,
 * lost highlights and the activation checks all call Dirtyfy, which leads back to Refresh.
 * SpecificUpdate counts down the Activating timeout and, in Active, flips highlight visibility
 * each frame. Showing subscribes to stamp events, and hiding resets every piece of state.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;
using static Cyrotor.Mercury.Presentation.Presentation;

namespace Cyrotor.Mercury.UI
{
	public class TutorialWindow : GameWindow
	{
		/// <summary>
		/// Inactive means no element is being handled. Activating waits until CanShowTutorial
		/// passes or the timeout runs out. Active means the text box and highlights are shown.
		/// </summary>
		private enum Status
		{
			Inactive,
			Activating,
			Active
		}

		/// <summary>
		/// Parent transform that newly instantiated highlight prefabs are created under.
		/// </summary>
		[SerializeField]
		private UITransform highlightGroup;

		[SerializeField]
		private TutorialWindow_TextBox textBox;

		/// <summary>
		/// Reloaded into currentActivationTimeOut each time the status enters Activating, both on
		/// first activation and when falling back from Active.
		/// </summary>
		[SerializeField]
		[Range(0f, 2f)]
		[Tooltip("In seconds.")]
		private float activationTimeOut = 2f;

		private IDatabase<TutorialHighlightDefinition> allHighlightDefinitions;

		/// <summary>
		/// Detached highlight instances kept for reuse. ReleaseHighlight adds to this list,
		/// GetOrCreateHighlightFor takes from it by PrefabGuid, and nothing here destroys them.
		/// </summary>
		private List<ITutorialHighlight> highlightsPool = new List<ITutorialHighlight>();

		/// <summary>
		/// Attached highlights. During Refresh, the first numberOfHighlights entries are the ones
		/// kept in the current pass, and later entries (possibly null slots) are leftovers that get
		/// released.
		/// </summary>
		private List<ITutorialHighlight> currentHighlights = new List<ITutorialHighlight>();

		/// <summary>
		/// -1 means no element; any difference from the controller's top index triggers a full
		/// reset in Refresh.
		/// </summary>
		private int lastTutorialIndex = -1;

		private Status currentStatus;

		/// <summary>
		/// -1 while no countdown is running; only meaningful in Activating.
		/// </summary>
		private float currentActivationTimeOut = -1f;

		/// <summary>
		/// Scratch list of components matched for one UITarget, shared by RefreshHighlights and
		/// RefreshTextAnchor and cleared after each target.
		/// </summary>
		private List<UIComponent> stampResearchResult = new List<UIComponent>();

		protected override void Load()
		{
			// The text box is loaded first so its CompleteButton and DismissButton can be
			// subscribed below.
			textBox.LoadIfNecessary();
			base.Load();
			textBox.CompleteButton.LeftClick += CompleteButton_LeftClick;
			textBox.DismissButton.LeftClick += DismissButton_LeftClick;
			allHighlightDefinitions = Databases.GetDatabase<TutorialHighlightDefinition>();
			// While the text box is shown, PreRender repositions it every frame so it follows its
			// anchor.
			UIUpdatingManager.PreRender += UIUpdatingManager_PreRender;
		}

		protected override void Unload()
		{
			UIUpdatingManager.PreRender -= UIUpdatingManager_PreRender;
			allHighlightDefinitions = null;
			textBox.CompleteButton.LeftClick -= CompleteButton_LeftClick;
			textBox.DismissButton.LeftClick -= DismissButton_LeftClick;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Stamp events are only listened to while visible; each one calls Dirtyfy so Refresh
			// searches the targets again.
			RegisterToStampsManager();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			UnregisterFromStampsManager();
			// Releasing everything and setting lastTutorialIndex to -1 makes the next Refresh
			// after showing treat even the same top index as new and rebind from Inactive.
			textBox.Unbind();
			ReleaseHighlights();
			currentStatus = Status.Inactive;
			lastTutorialIndex = -1;
			currentActivationTimeOut = -1f;
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			switch (currentStatus)
			{
			case Status.Activating:
				// A negative index while Activating means the element went away; Dirtyfy lets
				// Refresh reset to Inactive.
				if (PresentationTutorialController.TopTutorialElementIndex < 0)
				{
					Diagnostics.LogWarning("TutorialWindow.SpecificUpdate: TopTutorialElementIndex is invalid while window' Status is Activating.");
					Dirtyfy();
				}
				else if (CanShowTutorial())
				{
					// The conditions now hold, so Refresh will perform the show and switch to
					// Active.
					Dirtyfy();
				}
				else
				{
					// Once the countdown drops below zero, the controller is notified on this and
					// every later frame until the status changes.
					currentActivationTimeOut -= Time.deltaTime;
					if (currentActivationTimeOut < 0f)
					{
						PresentationTutorialController.OnTopTutorialTargetNotVisible();
					}
				}
				break;
			case Status.Active:
				UpdateTutorial();
				break;
			case Status.Inactive:
				break;
			}
		}

		protected override void Refresh()
		{
			base.Refresh();
			// Without a stamp manager no targets can be found, so all state is left untouched.
			if (UIStampsManager.Instance == null)
			{
				return;
			}
			int topTutorialElementIndex = PresentationTutorialController.TopTutorialElementIndex;
			// On a new top element, the old text and highlights are dropped so nothing carries
			// over; Inactive then turns into Activating below unless the index is negative.
			if (lastTutorialIndex != topTutorialElementIndex)
			{
				textBox.Unbind();
				ReleaseHighlights();
				lastTutorialIndex = topTutorialElementIndex;
				currentStatus = Status.Inactive;
			}
			if (topTutorialElementIndex < 0)
			{
				return;
			}
			if (currentStatus == Status.Inactive)
			{
				currentStatus = Status.Activating;
				currentActivationTimeOut = activationTimeOut;
			}
			TutorialElementDefinition definition = PresentationTutorialController.AllTutorialElements[topTutorialElementIndex].Definition;
			bool hasText = !string.IsNullOrEmpty(definition.TitleLocalization) || !string.IsNullOrEmpty(definition.DescriptionLocalization);
			// The non-short-circuit & evaluates both sides; content is rebound only when the bound
			// element name differs and the element has a title or description.
			if (textBox.TutorialElementDefinitionName != definition.Name & hasText)
			{
				textBox.BindContent(definition);
			}
			// Counts the highlights kept or created in this pass; they are inserted at the front
			// of currentHighlights.
			int numberOfHighlights = 0;
			int uiTargetCount = definition.UITargets.Length;
			for (int i = 0; i < uiTargetCount; i++)
			{
				ref UITarget uiTarget = ref definition.UITargets[i];
				// A target is skipped unless it is highlighted or serves as a text anchor for an
				// element with text. For example, Highlight false, TextAnchor true and no text
				// means the target is skipped.
				if (!uiTarget.Highlight && (!hasText || !uiTarget.TextAnchor))
				{
					continue;
				}
				FillStampsResearchResult(ref uiTarget);
				if (uiTarget.Highlight)
				{
					RefreshHighlights(definition, ref uiTarget, i, ref numberOfHighlights);
				}
				// The text box is anchored only while Activating, so once Active, Refresh no
				// longer moves it to another target.
				if (uiTarget.TextAnchor && currentStatus == Status.Activating && hasText)
				{
					RefreshTextAnchor(definition, ref uiTarget);
				}
				stampResearchResult.Clear();
			}
			// Entries past numberOfHighlights belong to components that were not found again, so
			// they go back to the pool.
			ReleaseHighlights(numberOfHighlights);
			if (currentStatus == Status.Activating)
			{
				if (CanShowTutorial())
				{
					ShowTutorial(instant: false);
					currentStatus = Status.Active;
					currentActivationTimeOut = -1f;
				}
			}
			else if (currentStatus == Status.Active)
			{
				// A previously shown tutorial that no longer qualifies is hidden instantly and
				// waits again with a fresh timeout.
				if (!CanShowTutorial())
				{
					HideTutorial(instant: true);
					currentStatus = Status.Activating;
					currentActivationTimeOut = activationTimeOut;
				}
			}
			else
			{
				// Inactive is not expected here, because a non-negative index has already been
				// moved to Activating above.
				Diagnostics.LogError("TutorialWindow status '" + currentStatus.ToString() + "' is invalid.");
			}
		}

		private void FillStampsResearchResult(ref UITarget uiTarget)
		{
			UIStampsManager.Instance.FindStamps(uiTarget.Stamp, uiTarget.GUITags, ref stampResearchResult);
			if (uiTarget.GUITagsBlacklist == null || uiTarget.GUITagsBlacklist.Length == 0)
			{
				return;
			}
			// The loop walks backwards so RemoveAt does not shift entries that have not been
			// checked yet.
			for (int stampIndex = stampResearchResult.Count - 1; stampIndex >= 0; stampIndex--)
			{
				if (UIStampsManager.Instance.ContainsAnyTags(stampResearchResult[stampIndex].Stamp.RegistrationId, uiTarget.GUITagsBlacklist))
				{
					stampResearchResult.RemoveAt(stampIndex);
				}
			}
		}

		/// <summary>
		/// Every highlighted mandatory target needs at least one current highlight with its
		/// TargetIndex that CanBeShown, otherwise the result is false. While Activating, passing
		/// with mandatory targets is enough; without them, any showable highlight is required,
		/// unless no target is highlighted at all (text only). When Active, the mandatory check
		/// alone decides. For example, two non-mandatory highlighted targets with nothing showable
		/// give false while Activating but true while Active.
		/// </summary>
		private bool CanShowTutorial()
		{
			int topTutorialElementIndex = PresentationTutorialController.TopTutorialElementIndex;
			UITarget[] uITargets = PresentationTutorialController.AllTutorialElements[topTutorialElementIndex].Definition.UITargets;
			int count = currentHighlights.Count;
			int mandatoryTargetCount = 0;
			bool hasHighlightedTarget = false;
			int uiTargetCount = ((uITargets != null) ? uITargets.Length : 0);
			for (int i = 0; i < uiTargetCount; i++)
			{
				ref UITarget uiTarget = ref uITargets[i];
				if (!uiTarget.Highlight)
				{
					continue;
				}
				hasHighlightedTarget = true;
				if (!uiTarget.HighlightMandatory)
				{
					continue;
				}
				mandatoryTargetCount++;
				bool hasShowableHighlight = false;
				for (int j = 0; j < count; j++)
				{
					ITutorialHighlight tutorialHighlight = currentHighlights[j];
					if (tutorialHighlight.TargetIndex == i && tutorialHighlight.CanBeShown())
					{
						hasShowableHighlight = true;
						break;
					}
				}
				if (!hasShowableHighlight)
				{
					return false;
				}
			}
			if (currentStatus == Status.Activating)
			{
				if (mandatoryTargetCount > 0)
				{
					return true;
				}
				for (int k = 0; k < count; k++)
				{
					if (currentHighlights[k].CanBeShown())
					{
						return true;
					}
				}
				return !hasHighlightedTarget;
			}
			return true;
		}

		private void ShowTutorial(bool instant)
		{
			// If no target anchored the box, it falls back to the element's SpecificAnchor, or to
			// Center with an error when that is None.
			if (!textBox.IsAnchored)
			{
				int topTutorialElementIndex = PresentationTutorialController.TopTutorialElementIndex;
				TutorialElementDefinition definition = PresentationTutorialController.AllTutorialElements[topTutorialElementIndex].Definition;
				TutorialAnchorSpecific tutorialAnchorSpecific = definition.SpecificAnchor;
				if (definition.SpecificAnchor == TutorialAnchorSpecific.None)
				{
					tutorialAnchorSpecific = TutorialAnchorSpecific.Center;
					Diagnostics.LogError(string.Format("Tutorial '{0}' is displayed but none of its UITarget Anchors are available. It cannot a SpecificAnchor either. Using {1} arbitrarily.", definition.Name, tutorialAnchorSpecific));
				}
				textBox.BindAnchor(tutorialAnchorSpecific);
				textBox.UITransform.LayerIdentifierSelf = LayerUtils.Inherit;
			}
			int highlightCount = currentHighlights.Count;
			for (int i = 0; i < highlightCount; i++)
			{
				ITutorialHighlight tutorialHighlight = currentHighlights[i];
				// Each highlight is made visible only if it can be shown right now.
				tutorialHighlight.UpdateVisibility(tutorialHighlight.CanBeShown(), instant);
			}
			textBox.Show(instant);
		}

		private void HideTutorial(bool instant)
		{
			textBox.Hide(instant);
			int highlightCount = currentHighlights.Count;
			for (int i = 0; i < highlightCount; i++)
			{
				currentHighlights[i].Hide(instant);
			}
		}

		private void UpdateTutorial()
		{
			bool hasLostHighlight = false;
			int highlightCount = currentHighlights.Count;
			for (int i = 0; i < highlightCount; i++)
			{
				ITutorialHighlight tutorialHighlight = currentHighlights[i];
				bool canBeShown = tutorialHighlight.CanBeShown();
				// Only highlights whose visibility flipped are updated; hiding happens instantly
				// (second argument is !canBeShown) while showing animates.
				if (canBeShown ^ tutorialHighlight.Shown)
				{
					tutorialHighlight.UpdateVisibility(canBeShown, !canBeShown);
					if (!canBeShown)
					{
						hasLostHighlight = true;
					}
				}
			}
			// A hidden highlight may break a mandatory target, so Refresh is requested to decide
			// whether to drop back to Activating.
			if (hasLostHighlight)
			{
				Dirtyfy();
			}
		}

		private void RegisterToStampsManager()
		{
			UIStampsManager.Instance.StampRegistrationChanged += StampManager_StampRegistrationChanged;
			UIStampsManager.Instance.StampTagsChanged += StampManager_StampTagsChanged;
			UIStampsManager.Instance.StampTagsCleared += StampManager_StampTagsCleared;
		}

		private void UnregisterFromStampsManager()
		{
			UIStampsManager.Instance.StampRegistrationChanged -= StampManager_StampRegistrationChanged;
			UIStampsManager.Instance.StampTagsChanged -= StampManager_StampTagsChanged;
			UIStampsManager.Instance.StampTagsCleared -= StampManager_StampTagsCleared;
		}

		private void UIUpdatingManager_PreRender()
		{
			if (textBox.Shown)
			{
				textBox.RefreshPosition();
			}
		}

		/// <summary>
		/// Existing highlights found at or after numberOfHighlights are moved to the front, and
		/// their old slot is nulled. Example: current [hA,hB] and found [b,c]. b is found at index
		/// 1, which becomes null, and it is inserted at 0, giving [hB,hA,null]. c gets a new hC
		/// inserted at 1, giving [hB,hC,hA,null]. ReleaseHighlights(2) then releases hA and drops
		/// the null slot.
		/// </summary>
		private void RefreshHighlights(TutorialElementDefinition definition, ref UITarget uiTarget, int targetIndex, ref int numberOfHighlights)
		{
			int stampCount = stampResearchResult.Count;
			for (int i = 0; i < stampCount; i++)
			{
				UIComponent uIComponent = stampResearchResult[i];
				ITutorialHighlight tutorialHighlight = null;
				int highlightIndex = IndexOfHighlight(uIComponent, numberOfHighlights);
				if (highlightIndex >= 0)
				{
					tutorialHighlight = currentHighlights[highlightIndex];
					currentHighlights[highlightIndex] = null;
				}
				else
				{
					tutorialHighlight = GetOrCreateHighlightFor(definition, ref uiTarget);
					if (tutorialHighlight == null)
					{
						continue;
					}
					tutorialHighlight.AttachTo(uIComponent, targetIndex);
					tutorialHighlight.LayerIdentifierSelf = uIComponent.UITransform.LayerIdentifierGlobally;
				}
				currentHighlights.Insert(numberOfHighlights++, tutorialHighlight);
			}
		}

		/// <summary>
		/// The start index excludes entries already claimed in this pass.
		/// </summary>
		private int IndexOfHighlight(UIComponent target, int startIndex = 0)
		{
			int count = currentHighlights.Count;
			for (int i = startIndex; i < count; i++)
			{
				ITutorialHighlight tutorialHighlight = currentHighlights[i];
				if (tutorialHighlight != null && tutorialHighlight.Target == target)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseHighlights(int startIndex = 0)
		{
			int count = currentHighlights.Count;
			for (int i = startIndex; i < count; i++)
			{
				ITutorialHighlight tutorialHighlight = currentHighlights[i];
				if (tutorialHighlight != null)
				{
					tutorialHighlight.LayerIdentifierSelf = LayerUtils.Inherit;
					tutorialHighlight.Detach();
					ReleaseHighlight(tutorialHighlight);
				}
			}
			// Removes the whole tail, including the nulled slots, so only the kept highlights
			// remain.
			currentHighlights.RemoveRange(startIndex, count - startIndex);
		}

		/// <summary>
		/// Returns null after logging an error when the name, definition or prefab is missing, or
		/// when the prefab lacks ITutorialHighlight; the caller then skips that component. The
		/// first pooled instance with a matching Guid is reused.
		/// </summary>
		private ITutorialHighlight GetOrCreateHighlightFor(TutorialElementDefinition definition, ref UITarget target)
		{
			if (StaticString.IsNullOrEmpty(target.HighlightDefinition.ElementName))
			{
				Diagnostics.LogError("TutorialElementDefinition '{0}' has no HighlightDefinition!", definition.Name);
				return null;
			}
			TutorialHighlightDefinition value = allHighlightDefinitions.GetValue(target.HighlightDefinition.ElementName);
			if (value == null)
			{
				Diagnostics.LogError("TutorialElementDefinition '{0}' / HighlightDefinition '{1}' does not exist", definition.Name, target.HighlightDefinition.ElementName);
				return null;
			}
			if (value.Prefab.Transform == null)
			{
				Diagnostics.LogError("TutorialElementDefinition '{0}' / HighlightDefinition '{1}''s Prefab is Invalid!", definition.Name, target.HighlightDefinition.ElementName);
				return null;
			}
			Guid result = value.Prefab.Guid;
			ITutorialHighlight tutorialHighlight = null;
			int count = highlightsPool.Count;
			for (int i = 0; i < count; i++)
			{
				if (highlightsPool[i].PrefabGuid == result)
				{
					tutorialHighlight = highlightsPool[i];
					highlightsPool.RemoveAt(i);
					break;
				}
			}
			if (tutorialHighlight == null)
			{
				tutorialHighlight = highlightGroup.InstantiateChild(value.Prefab.Transform).GetComponent<ITutorialHighlight>();
				if (tutorialHighlight == null)
				{
					Diagnostics.LogError("TutorialElementDefinition '{0}' / HighlightDefinition '{1}''s Prefab has no ITutorialHighlight instance.", definition.Name, target.HighlightDefinition.ElementName);
					return null;
				}
				// The Guid tag lets the pool match this instance to its prefab later.
				tutorialHighlight.PrefabGuid = result;
			}
			// Both pooled and new instances receive the current definition.
			tutorialHighlight.Refresh(value);
			return tutorialHighlight;
		}

		private void ReleaseHighlight(ITutorialHighlight highlight)
		{
			highlightsPool.Add(highlight);
		}

		/// <summary>
		/// The first globally visible match becomes the anchor; with none, the box keeps its state
		/// and ShowTutorial may fall back to SpecificAnchor.
		/// </summary>
		private void RefreshTextAnchor(TutorialElementDefinition definition, ref UITarget uiTarget)
		{
			UIComponent uIComponent = null;
			int stampCount = stampResearchResult.Count;
			for (int i = 0; i < stampCount && uIComponent == null; i++)
			{
				if (stampResearchResult[i].UITransform.VisibleGlobally)
				{
					uIComponent = stampResearchResult[i];
				}
			}
			if (!(uIComponent == null))
			{
				textBox.BindAnchor(uIComponent, uiTarget.TextPrimaryAnchor, uiTarget.TextSecondaryAnchor, definition.SpecificAnchor);
				// ForceTutorialBoxOverlay keeps the box on the inherited layer instead of the
				// target's layer.
				textBox.UITransform.LayerIdentifierSelf = (definition.ForceTutorialBoxOverlay ? LayerUtils.Inherit : uIComponent.UITransform.LayerIdentifierGlobally);
			}
		}

		/// <summary>
		/// All three stamp handlers only request a Refresh, because any registration or tag change
		/// can alter which components match.
		/// </summary>
		private void StampManager_StampRegistrationChanged(int keyGuid, bool added)
		{
			Dirtyfy();
		}

		private void StampManager_StampTagsChanged(int keyGuid, StaticString tag, bool added)
		{
			Dirtyfy();
		}

		private void StampManager_StampTagsCleared(int keyGuid)
		{
			Dirtyfy();
		}

		private void CompleteButton_LeftClick(IUIButton source)
		{
			PresentationTutorialController.OnTopTutorialAcknowledged();
			// Disabling the buttons after reporting stops further clicks from reporting the same
			// element again.
			textBox.SetButtonsEnabled(false);
		}

		private void DismissButton_LeftClick(IUIButton source)
		{
			PresentationTutorialController.OnTopTutorialDismissed();
			textBox.SetButtonsEnabled(false);
		}
	}
}
