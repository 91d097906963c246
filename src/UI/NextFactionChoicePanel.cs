/*
 * Shows the next-era faction choice as a horizontally scrolling gallery of cards, followed by a
 * confirmation view for the chosen faction. Faction infos are read from the snapshot, filtered and
 * sorted, then mapped onto pooled FactionCard instances and bullet toggles that share one index
 * order. A single reading-head abscissa, driven by a FuzzyFloatAnimator, positions every card. The
 * next/previous buttons, scrolling, bullets, card clicks and drag-with-inertia all animate that
 * value, and when the move settles (causeOfMove back to None) the card nearest the head becomes
 * highlighted. Adopt, confirm and cancel post sandbox orders tracked by tickets; while a ticket is
 * outstanding the buttons are disabled, and a cancelled or failed order marks the panel dirty so
 * Refresh re-reads the empire state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Renderers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;


namespace Cyrotor.Mercury.UI {
	using static Cyrotor.Mercury.UI.Utils;
	/// <summary>
	/// Implements IResetInteraction so the reset service, which this panel joins in OnBeginShow and
	/// leaves in OnBeginHide, can ask it to settle a running scroll.
	/// </summary>
	public class NextFactionChoicePanel : UIPanel, IResetInteraction {
		/// <summary>
		/// Audio event names sent through AudioController: the first two play when the confirmation
		/// view animates in or out, and SwitchCard plays when a card leaves the centre position.
		/// </summary>
		public static readonly StaticString BeginShowConfirmation = new ("BeginShowConfirmation");
		public static readonly StaticString BeginHideConfirmation = new ("BeginHideConfirmation");
		public static readonly StaticString SwitchCard = new ("SwitchCard");

		[UnityEngine.SerializeField]
		private UITransform eraTitleLabelsGroup;
		/// <summary>
		/// Filled in Load from every UILabel under eraTitleLabelsGroup; all of them receive the
		/// same localized era name.
		/// </summary>
		private UILabel[] eraTitleLabels;

		[Header("Cards")]
		[UnityEngine.SerializeField]
		private FactionCard factionCardSample;
		[UnityEngine.SerializeField]
		private UITransform factionCardsGroup;
		[UnityEngine.SerializeField]
		private float factionCardsSpacing = 12.0f;

		[Header("Bullets")]
		[UnityEngine.SerializeField]
		private UIToggle bulletSample;
		[UnityEngine.SerializeField]
		private UITable1D bulletsTable;

		[Header("Details")]
		[UnityEngine.SerializeField]
		private FactionDetailsPanel2 factionDetailsPanel;

		[Header("Interaction")]
		[UnityEngine.SerializeField]
		private UIDragArea dragArea;
		[UnityEngine.SerializeField]
		private UIButton nextButton;
		[UnityEngine.SerializeField]
		private UIButton previousButton;

		[Header("Selection")]
		[UnityEngine.SerializeField]
		private FactionDetailsPanel2 selectionFactionDetailsPanel;
		[UnityEngine.SerializeField]
		private AvatarPortraitRenderer avatarPortrait;
		[UnityEngine.SerializeField]
		private UIAnimationComponent selectionAnimation;

		[Header("Interactivity")]
		[UnityEngine.SerializeField]
		private SquircleButton adoptButton;
		[UnityEngine.SerializeField]
		private UITooltip adoptButtonTooltip;

		[UnityEngine.SerializeField]
		private SquircleButton confirmButton;
		[UnityEngine.SerializeField]
		private SquircleButton cancelButton;
		[UnityEngine.SerializeField]
		private UITransform confirmCancelButtonsGroup;

		[UnityEngine.SerializeField]
		private UITransform changeConfirmGroup;
		[UnityEngine.SerializeField]
		private UILabel changeConfirmInstructions;

		[UnityEngine.SerializeField]
		private UIButton closeButton;

		/// <summary>
		/// Animates readingHeadAbscissa; its setter callback, installed in Load, repositions every
		/// card on each step.
		/// </summary>
		[UnityEngine.SerializeField]
		private FuzzyFloatAnimator readingHeadAnimator = new FuzzyFloatAnimator();

		/// <summary>
		/// Fraction of the release speed removed per second during the inertia simulation.
		/// OnValidate keeps it at 0.01 or more once loaded, and DragComplete skips inertia entirely
		/// when it is zero or less.
		/// </summary>
		[UnityEngine.SerializeField]
		private float dragDamping = 0.9f;
		/// <summary>
		/// Lower bound of the snap animation speed after a drag. For example, a release at 50
		/// units/s still animates at 100.
		/// </summary>
		[UnityEngine.SerializeField]
		private float minDragSpeed = 100.0f;
		/// <summary>
		/// Caps both the simulated inertia start speed and the snap animation speed. A release at
		/// 2400 units/s simulates and animates at 1600.
		/// </summary>
		[UnityEngine.SerializeField]
		private float maxDragSpeed = 1600.0f;

		/// <summary>
		/// Rate limit for axis-driven discrete scrolling, checked against lastScrollTime.
		/// </summary>
		[UnityEngine.SerializeField]
		private float scrollsPerSecond = 1.0f;

		private DateTime lastScrollTime = DateTime.MinValue;

		private Pool<FactionCard> factionCardsPool;

		private UIToggle[] allBulletToggles;
		private UITooltip[] allBulletTooltips;

		/// <summary>
		/// Filtered and sorted copy of the snapshot infos. After RefreshFactionCards, entry i
		/// describes currentFactionCards[i] and bullet i, and RefreshButtonsState and
		/// AdoptButton_LeftClick depend on that match.
		/// </summary>
		private ListOfStruct<NextFactionInfo> allNextFactionInfos = new ListOfStruct<NextFactionInfo>();
		private List<FactionCard> currentFactionCards = new List<FactionCard>();
		/// <summary>
		/// True when the span from the first to the last card centre is wider than the cards group.
		/// In that case the gallery wraps around instead of stopping at its ends.
		/// </summary>
		private bool isGalleryWrapping;
		/// <summary>
		/// Card positions relative to the gallery centre, from ComputeRelativeAbscissa.
		/// WrapCardsIfNecessary later rotates these values among the cards.
		/// </summary>
		private float[] allFactionCardsRelativeAbscissa;
		/// <summary>
		/// Animator speed captured in Load, used whenever a caller passes a negative speed.
		/// </summary>
		private float standardAbscissaSpeed;
		/// <summary>
		/// Bounds written by ComputeRelativeAbscissa: the positions of the first and last card
		/// before any wrapping.
		/// </summary>
		private float minFactionCardRelativeAbscissa = -1.0f;
		private float maxFactionCardRelativeAbscissa = -1.0f;
		/// <summary>
		/// Half the cards group width: the on-screen X where the card under the reading head is
		/// placed.
		/// </summary>
		private float readingHeadAbsoluteAbscissa = -1.0f;
		/// <summary>
		/// Current reading-head value in the same relative space as
		/// allFactionCardsRelativeAbscissa.
		/// </summary>
		private float readingHeadAbscissa = -1.0f;
		/// <summary>
		/// Horizontal drag speed in units per second from the last DragMove, reset to -1 after
		/// inertia is applied.
		/// </summary>
		private float draggingSpeed = -1.0f;

		/// <summary>
		/// Panel-wide expanded/reduced choice, carried over to whichever card is highlighted next.
		/// </summary>
		private bool isCardDetailReduced = true;
		/// <summary>
		/// Index into currentFactionCards, or -1 while the head is moving or the panel is hidden.
		/// </summary>
		private int highlightedFactionCardIndex = -1;
		/// <summary>
		/// None means the gallery is at rest. SpecificUpdate returns any animated cause to None
		/// once the animator stops, but Drag is ended only by DragComplete or MouseLeave.
		/// </summary>
		private CauseOfMove causeOfMove = CauseOfMove.None;
		private CurrentMode currentMode = CurrentMode.Invalid;
		/// <summary>
		/// Each ticket is non-null only between posting its order and the completion, cancel or
		/// exception callback.
		/// </summary>
		private PostOrderTicket changeFactionTicket;
		private PostOrderTicket confirmTicket;
		private PostOrderTicket cancelTicket;
		private IUIResetInteractionService resetInteractionService;
		/// <summary>
		/// Sorts the current faction first, then unlocked before locked factions, then by name. For
		/// example, with current faction B, A locked and C unlocked, the order is B, C, A. The
		/// current empire info is re-read on each comparison.
		/// </summary>
		private static readonly AllocFreeSorter.CompareRef<NextFactionInfo> NextFactionInfoCompareRef = (ref NextFactionInfo lhs, ref NextFactionInfo rhs) => {
			if (lhs.FactionDefinitionName == rhs.FactionDefinitionName)
				return 0;

			StaticString currentFaction = Utils.GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName;
			if (currentFaction == lhs.FactionDefinitionName)
				return -1;

			if (currentFaction == rhs.FactionDefinitionName)
				return 1;

			FactionStatus lhsStatus = lhs.Status;
			FactionStatus rhsStatus = rhs.Status;
			bool isLhsLocked = (lhsStatus & FactionStatus.Locked) == FactionStatus.Locked;
			bool isRhsLocked = (rhsStatus & FactionStatus.Locked) == FactionStatus.Locked;
			if (isLhsLocked != isRhsLocked)
				return isLhsLocked ? 1 : -1;

			return lhs.FactionDefinitionName.CompareTo(rhs.FactionDefinitionName);
		};

		/// <summary>
		/// Return the selected faction.
		/// </summary>
		public FactionDefinition HighlightedFaction {
			// Null while no card is highlighted, which includes the whole duration of any move.
			get {
				if (this.highlightedFactionCardIndex < 0)
					return null;

				return this.currentFactionCards[this.highlightedFactionCardIndex].FactionDefinition;
			}
		}

		/// <summary>
		/// Written in OnBeginHide from the highlighted faction and read by
		/// FindInitiallyFocusedCardIndex, so reopening the panel returns to the same card.
		/// </summary>
		public StaticString NextFocusedFactionName {
			get;
			set;
		}

		private bool AnyOrderPending {
			get {
				return this.changeFactionTicket != null || this.cancelTicket != null || this.confirmTicket != null;
			}
		}

		/// <summary>
		/// Pre-reserves pooled cards and bullet toggles so the first show does not have to create
		/// them. This relies on the pool that Load sets up.
		/// </summary>
		public void PostLoad() {
			int newNumberOfItems = 11;

			this.resetInteractionService = Framework.Services.GetService<IUIResetInteractionService>();

			this.factionCardsPool.ReserveItems(newNumberOfItems);

			this.ReserveBullets(newNumberOfItems);
		}

		/// <summary>
		/// Returns every card to the pool and hides every bullet. The tooltip array stays allocated
		/// while the toggle array is dropped.
		/// </summary>
		public void PreUnload() {
			this.ReleaseFactionCards();

			this.allFactionCardsRelativeAbscissa = null;

			int numberOfBulletToggles = this.allBulletToggles?.Length ?? 0;
			for(int i = 0; i < numberOfBulletToggles; i++) {
				UIToggle bulletToggle = this.allBulletToggles[i];
				UITooltip bulletTooltip = this.allBulletTooltips[i];

				this.UnbindBullet(bulletToggle, bulletTooltip);
			}
			this.allBulletToggles = null;
		}

		public void OnPresentationStarted() {
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange += this.PresentationUIController_UILockedByEndTurnChange;
		}

		public void OnPresentationShuttingDown() {
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange -= this.PresentationUIController_UILockedByEndTurnChange;
		}

		/// <summary>
		/// Returns true when the exit input is consumed. With an order pending, only a pending
		/// change ticket is cancelled, but the input is still consumed. With no order pending and
		/// an unconfirmed next faction, a cancel order reverts the choice. Otherwise the input is
		/// left to the caller.
		/// </summary>
		public bool OnExitInput() {
			if(!AnyOrderPending) {
				ref EmpireInfo empire = ref GameUtils.GetCurrentEmpireInfo();
				if(!StaticString.IsNullOrEmpty(empire.NextFactionName) && !empire.IsNextFactionConfirmed) {
					this.SendCancelOrder();
					return true;
				}
			}
			else {
				this.TryCancelChangeOrder();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Does nothing unless the head is animating. It then picks the card whose relative
		/// abscissa plus half a card width is closest to zero, redirects the head there as a bullet
		/// move and yields until the animator stops.
		/// </summary>
		public IEnumerator ResetInteraction() {
			if(!this.readingHeadAnimator.InProgress)
				yield break;

			float closestAbscissaGap = float.PositiveInfinity;
			int closestIndex = -1;
			float halfFactionCardWidth = this.factionCardSample.UITransform.Width * 0.5f;
			int numberOfFactions = this.allFactionCardsRelativeAbscissa.Length;
			for(int i = 0; i < numberOfFactions; i++) {
				float cardAbscissa = this.allFactionCardsRelativeAbscissa[i];
				float gap = Mathf.Abs(cardAbscissa + halfFactionCardWidth);
				if(gap < closestAbscissaGap) {
					closestAbscissaGap = gap;
					closestIndex = i;
				}
			}
			// The move is tagged BulletClick so SpecificUpdate does not overwrite the bullet state
			// set here while the head travels.
			if(this.highlightedFactionCardIndex != closestIndex) {
				this.SetBulletState(closestIndex);
				this.AnimateReadingHeadToFaction(closestIndex, CauseOfMove.BulletClick);
			}
			while(this.readingHeadAnimator.InProgress) {
				yield return null;
			}
		}

		/// <summary>
		/// Child controls are loaded before base.Load, and the pool and animator are prepared
		/// before any show. Every subscription made here is mirrored in Unload.
		/// </summary>
		protected override void Load() {
			this.factionCardsGroup.LoadIfNecessary();
			this.nextButton.LoadIfNecessary();
			this.previousButton.LoadIfNecessary();
			this.adoptButton.LoadIfNecessary();
			this.confirmButton.LoadIfNecessary();
			this.cancelButton.LoadIfNecessary();
			this.dragArea.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();
			this.factionCardSample.LoadIfNecessary();

			base.Load();

			this.eraTitleLabels = this.eraTitleLabelsGroup.GetComponentsInChildren<UILabel>();

			this.factionCardsPool.Load(this.factionCardsGroup, this.factionCardSample, this.LoadCard, this.UnloadCard);

			// The head starts at zero before the animator is given its getter, so its first read
			// is a defined value.
			this.readingHeadAbscissa = 0.0f;
			this.readingHeadAnimator.Load(() => this.readingHeadAbscissa, x => {
				this.readingHeadAbscissa = x;
				this.RefreshAllFactionCardsPosition();
			});
			// Copies the animator's configured speed before any call overrides Speed.
			this.standardAbscissaSpeed = this.readingHeadAnimator.Speed;

			this.nextButton.LeftClick += this.NextButton_LeftClick;
			this.previousButton.LeftClick += this.PreviousButton_LeftClick;
			this.adoptButton.LeftClick += this.AdoptButton_LeftClick;
			this.confirmButton.LeftClick += this.ConfirmButton_LeftClick;
			this.cancelButton.LeftClick += this.CancelButton_LeftClick;

			this.dragArea.LeftMouseDown += this.DragArea_LeftMouseDown;
			this.dragArea.MouseScroll += this.DragArea_MouseScroll;
			this.dragArea.AxisUpdate2D += this.DragArea_AxisUpdate2D;
			this.dragArea.MouseLeave += this.DragArea_MouseLeave;
			this.dragArea.DragStart += this.DragArea_DragStart;
			this.dragArea.DragMove += this.DragArea_DragMove;
			this.dragArea.DragComplete += this.DragArea_DragComplete;

			this.factionDetailsPanel.VisibilityChange += this.FactionDetailsPanel_VisibilityChange;
			this.selectionFactionDetailsPanel.VisibilityChange += this.SelectionFactionDetailsPanel_VisibilityChange;

			this.selectionAnimation.Controller.ActiveChanged += this.SelectionAnimation_ActiveChanged;

			this.closeButton.LeftClick += this.CloseButton_LeftClick;
		}

		protected override void Unload() {
			this.closeButton.LeftClick -= this.CloseButton_LeftClick;

			this.selectionAnimation.Controller.ActiveChanged -= this.SelectionAnimation_ActiveChanged;

			this.selectionFactionDetailsPanel.VisibilityChange -= this.SelectionFactionDetailsPanel_VisibilityChange;
			this.factionDetailsPanel.VisibilityChange -= this.FactionDetailsPanel_VisibilityChange;

			this.dragArea.LeftMouseDown -= this.DragArea_LeftMouseDown;
			this.dragArea.MouseScroll -= this.DragArea_MouseScroll;
			this.dragArea.AxisUpdate2D -= this.DragArea_AxisUpdate2D;
			this.dragArea.MouseLeave -= this.DragArea_MouseLeave;
			this.dragArea.DragStart -= this.DragArea_DragStart;
			this.dragArea.DragMove -= this.DragArea_DragMove;
			this.dragArea.DragComplete -= this.DragArea_DragComplete;

			this.nextButton.LeftClick -= this.NextButton_LeftClick;
			this.previousButton.LeftClick -= this.PreviousButton_LeftClick;
			this.adoptButton.LeftClick -= this.AdoptButton_LeftClick;
			this.confirmButton.LeftClick -= this.ConfirmButton_LeftClick;
			this.cancelButton.LeftClick -= this.CancelButton_LeftClick;

			this.readingHeadAnimator.Unload();

			this.factionCardsPool.Unload();
			if(this.allBulletToggles != null) {
				for(int i = 0; i < this.allBulletToggles.Length; i++) {
					this.UnloadBullet(this.allBulletToggles[i]);
				}
			}

			this.eraTitleLabels = null;

			base.Unload();
		}

		protected override void OnValidate() {
			base.OnValidate();

			if(!this.Loaded)
				return;

			// A damping of zero would never slow the simulated inertia.
			this.dragDamping = Mathf.Max(this.dragDamping, 0.01f);
		}

		/// <summary>
		/// The order matters: infos are refreshed first, and the panel hides itself if none exist.
		/// Cards and bullets are built before ComputeRelativeAbscissa, which sizes its array from
		/// the cards, and positions exist before HighlightFactionCard uses them. The starting view
		/// is the confirmation view when the empire already has a next faction, and the gallery
		/// otherwise.
		/// </summary>
		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);

			this.resetInteractionService.Add(this);

			Interop.Snapshots.GameSnapshot.PresentationDataChanged += this.Dirtyfy;
			Interop.Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged += this.Dirtyfy;

			GameUtils.GetCurrentEmpireInfo();

			this.RefreshNextFactionInfos();
			if(this.allNextFactionInfos.Length == 0) {
				Diagnostics.LogWarning("NextFactionChoicePanel should not be shown if no Faction is available for next Era.");
				this.Hide(false);
				return;
			}

			this.RefreshEraTitle();
			this.RefreshFactionCards();
			this.RefreshBullets();

			this.ComputeRelativeAbscissa();
			int initialCardIndex = this.FindInitiallyFocusedCardIndex();
			this.HighlightFactionCard(initialCardIndex);

			this.avatarPortrait.Bind(Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			Presentation.Presentation.PresentationAvatarController.ForceDefaultAttitude(Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);

			if(StaticString.IsNullOrEmpty(GameUtils.GetCurrentEmpireInfo().NextFactionName))
				this.ShowGallery(true);
			else
				this.ShowConfirmation(true);

			Presentation.Presentation.PresentationTutorialController.NotifyNextFactionChoicePanelOpened();
		}

		/// <summary>
		/// Stores the focused faction before the index is reset. It then cancels a pending change
		/// and reverts an unconfirmed choice, so closing without confirming leaves no faction
		/// chosen.
		/// </summary>
		protected override void OnBeginHide(bool instant) {
			base.OnBeginHide(instant);

			this.resetInteractionService.Remove(this);

			this.factionDetailsPanel.Hide(instant);

			this.NextFocusedFactionName = this.HighlightedFaction?.Name ?? StaticString.Empty;

			Interop.Snapshots.GameSnapshot.PresentationDataChanged -= this.Dirtyfy;
			Interop.Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged -= this.Dirtyfy;

			this.TryCancelChangeOrder();
			ref EmpireInfo empire = ref GameUtils.GetCurrentEmpireInfo();
			if(!StaticString.IsNullOrEmpty(empire.NextFactionName) && !empire.IsNextFactionConfirmed)
				this.SendCancelOrder();

			if(this.highlightedFactionCardIndex >= 0)
				this.currentFactionCards[this.highlightedFactionCardIndex].SetConfirmationState(false, instant);

			this.highlightedFactionCardIndex = -1;
			this.isCardDetailReduced = true;

			Presentation.Presentation.PresentationTutorialController.NotifyNextFactionChoicePanelClosed();
		}

		/// <summary>
		/// Cards are released only after the hide finishes. RefreshBullets with no cards hides all
		/// bullets. Mode returns to Invalid so the next show's ShowGallery or ShowConfirmation
		/// cannot return early.
		/// </summary>
		protected override void OnEndHide(bool instant) {
			base.OnEndHide(instant);

			this.ReleaseFactionCards();
			this.RefreshBullets();

			this.currentMode = CurrentMode.Invalid;

			this.avatarPortrait.Unbind();
			Presentation.Presentation.PresentationAvatarController.SetLocalPlayerCostumeAffinityOverride(StaticString.Empty);
		}

		protected override void Refresh() {
			base.Refresh();

			// The count is taken before re-reading, so a change in the number of factions can be
			// detected.
			int updatedNumberOfFactions = this.allNextFactionInfos.Length;
			this.RefreshNextFactionInfos();
			this.RefreshFactionCards();
			// A different count makes the stored positions stale, so the layout is rebuilt and the
			// head jumps to the initial card, dropping any move in progress.
			if(updatedNumberOfFactions != this.allNextFactionInfos.Length) {
				this.ComputeRelativeAbscissa();
				int initialCardIndex = this.FindInitiallyFocusedCardIndex();
				this.HighlightFactionCard(initialCardIndex);
				Diagnostics.LogWarning("Recomputing all the FactionCards position and cancel the move...");
			}

			this.RefreshBullets();

			if(StaticString.IsNullOrEmpty(GameUtils.GetCurrentEmpireInfo().NextFactionName))
				this.ShowGallery();
			else
				this.ShowConfirmation();

			this.RefreshButtonsState();
		}

		/// <summary>
		/// Steps the animator each frame. Bullets follow the nearest card unless a bullet click
		/// drives the move, and a finished animated move falls back to None, which highlights the
		/// card under the head.
		/// </summary>
		protected override void SpecificUpdate() {
			base.SpecificUpdate();

			if(this.allNextFactionInfos.Length == 0)
				return;

			this.readingHeadAnimator.SpecificUpdate();

			if(this.causeOfMove != CauseOfMove.BulletClick) {
				int index = this.FindCardIndexClosestToReadingHead();
				this.SetBulletState(index);
			}

			if(!this.readingHeadAnimator.InProgress && this.causeOfMove != CauseOfMove.None && this.causeOfMove != CauseOfMove.Drag) {
				if(this.causeOfMove == CauseOfMove.Scroll) {
					Diagnostics.Log($"[HGQC-8450] Scroll end.");
				}

				this.causeOfMove = CauseOfMove.None;
				this.OnCauseOfMoveChanged();
			}
		}

		/// <summary>
		/// Only grows. Clones bulletSample under the table up to the requested count, re-reads all
		/// toggles, and fetches the tooltip and subscribes Switch only for new indexes, so existing
		/// toggles are not subscribed twice. For example, going from 11 to 14 loads indexes 11 to
		/// 13.
		/// </summary>
		private void ReserveBullets(int newNumberOfItems) {
			int oldNumberOfItes = this.allBulletToggles != null ? this.allBulletToggles.Length : 0;

			if(newNumberOfItems <= oldNumberOfItes)
				return;

			this.bulletsTable.UITransform.ReserveChildren(newNumberOfItems, this.bulletSample.transform, "Item");
			this.allBulletToggles = this.bulletsTable.GetComponentsInChildren<UIToggle>();

			Array.Resize(ref this.allBulletTooltips, this.allBulletToggles.Length);

			for(int i = oldNumberOfItes; i < newNumberOfItems; i++) {
				this.allBulletTooltips[i] = this.allBulletToggles[i].GetComponent<UITooltip>();

				this.LoadBullet(this.allBulletToggles[i]);
			}
		}

		private void RefreshNextFactionInfos() {
			this.allNextFactionInfos.Clear();

			int numberOfFactionInfos = Interop.Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.NextFactionInfos.Length;
			for(int i = 0; i < numberOfFactionInfos; i++) {
				ref NextFactionInfo factionInfo = ref Interop.Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.NextFactionInfos.Data[i];

				// Entries with a negative PoolAllocationIndex are skipped.
				if(factionInfo.PoolAllocationIndex < 0)
					continue;

				this.allNextFactionInfos.Add(ref factionInfo);
			}

			AllocFreeSorter.Sort(this.allNextFactionInfos.Data, this.allNextFactionInfos.Length, NextFactionInfoCompareRef);
		}

		private void RefreshEraTitle() {
			// Uses the era after the empire's current one.
			EraDefinition era = GameUtils.Eras.GetEraDefinition(Utils.GameUtils.GetCurrentEmpireInfo().EraIndex + 1);
			var eralUIMapper = DataUtils.GetUIMapper<EraUIMapper>(era.Name);

			string eraTitle = TextUtils.Localize(eralUIMapper.EraFullName);
			for(int i = eraTitleLabels?.Length ?? 0, j = 0; j < i; j++) {
				eraTitleLabels[j].Text = eraTitle;
			}
		}

		/// <summary>
		/// Reuses a card for each faction name that is still listed and takes new cards from the
		/// pool for the rest. Each reused slot is set to null so it cannot be matched again, and
		/// the card is inserted at the front in sorted order. Everything after writingIndex is then
		/// released. For example, old [A,B,C] with new order [C,A] becomes [C,A,B,null] and then
		/// [C,A,null,B,null], and releasing from index 2 returns B to the pool.
		/// </summary>
		private void RefreshFactionCards() {
			this.RefreshNextFactionInfos();

			int numberOfFactions = this.allNextFactionInfos.Length;
			int writingIndex = 0;
			for(int i = 0; i < numberOfFactions; i++) {
				ref NextFactionInfo factionInfo = ref this.allNextFactionInfos.Data[i];

				FactionCard currentFactionCard = null;

				int indexOfExistingCard = this.IndexOfFactionCard(factionInfo.FactionDefinitionName, writingIndex);
				if(indexOfExistingCard >= 0) {
					currentFactionCard = this.currentFactionCards[indexOfExistingCard];
					currentFactionCard.Refresh(ref factionInfo);
					this.currentFactionCards[indexOfExistingCard] = null;
				}
				else {
					// A fresh card starts unhighlighted and reduced, like every other card at
					// rest.
					currentFactionCard = this.factionCardsPool.GetOrCreateItem();
					currentFactionCard.Bind(ref factionInfo, GameUtils.GetFactionDefinition(factionInfo.FactionDefinitionName));
					currentFactionCard.SetHighlighted(false, true);
					currentFactionCard.SetReduced(true, true);
					currentFactionCard.UITransform.VisibleSelf = true;
				}
				this.currentFactionCards.Insert(writingIndex++, currentFactionCard);
			}

			this.ReleaseFactionCards(writingIndex);
		}

		/// <summary>
		/// Linear scan over the whole list that skips null slots left by RefreshFactionCards.
		/// Returns -1 when no card has that faction name.
		/// </summary>
		private int IndexOfFactionCard(StaticString factionName, int startIndex = 0) {
			int count = this.currentFactionCards.Count;
			for(int i = 0; i < count; i++) {
				FactionCard factionCard = this.currentFactionCards[i];

				if(factionCard == null)
					continue;

				if(factionCard.NextFactionInfo.FactionDefinitionName == factionName)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Hides, unbinds and returns each non-null card from startingIndex on, then truncates the
		/// list there. The default of 0 clears everything.
		/// </summary>
		private void ReleaseFactionCards(int startingIndex = 0) {
			int count = this.currentFactionCards.Count;
			for(int i = startingIndex; i < count; i++) {
				FactionCard factionCard = this.currentFactionCards[i];

				if(factionCard == null)
					continue;

				factionCard.UITransform.VisibleSelf = false;
				factionCard.Unbind();
				this.factionCardsPool.ReleaseItem(factionCard);
			}

			this.currentFactionCards.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Keeps exactly one visible bullet per card and hides any extra toggles kept from larger
		/// galleries.
		/// </summary>
		private void RefreshBullets() {
			int updatedNumberOfBullets = this.currentFactionCards.Count;

			this.ReserveBullets(updatedNumberOfBullets);

			int numberOfTogglesInUse;
			for(numberOfTogglesInUse = 0; numberOfTogglesInUse < updatedNumberOfBullets; numberOfTogglesInUse++) {
				this.BindBullet(this.allBulletToggles[numberOfTogglesInUse], this.allBulletTooltips[numberOfTogglesInUse], this.currentFactionCards[numberOfTogglesInUse], numberOfTogglesInUse);
			}

			int numberOfExistingBullets = this.allBulletToggles?.Length ?? 0;
			for(; numberOfTogglesInUse < numberOfExistingBullets; numberOfTogglesInUse++) {
				this.UnbindBullet(this.allBulletToggles[numberOfTogglesInUse], this.allBulletTooltips[numberOfTogglesInUse]);
			}
		}

		/// <summary>
		/// Clears the cause and index first, so OnCauseOfMoveChanged takes its None branch and
		/// re-highlights the card nearest the head after SetAbscissa places it.
		/// </summary>
		private void HighlightFactionCard(int cardIndex) {
			FactionCard highlightedCard = this.currentFactionCards[cardIndex];

			this.causeOfMove = CauseOfMove.None;
			this.highlightedFactionCardIndex = -1;
			this.SetAbscissa(this.allFactionCardsRelativeAbscissa[cardIndex]);
			this.OnCauseOfMoveChanged();
			this.SetBulletState(cardIndex);
		}

		private void LoadCard(FactionCard card) {
			card.CardHighlightRequested += this.FactionCard_HighlightRequested;
			card.CardReductionStateChangeRequested += this.FactionCard_CardReductionStateChangeRequested;

			card.UITransform.VisibleSelf = false;
		}

		private void UnloadCard(FactionCard card) {
			card.CardReductionStateChangeRequested -= this.FactionCard_CardReductionStateChangeRequested;
			card.CardHighlightRequested -= this.FactionCard_HighlightRequested;
		}

		/// <summary>
		/// New toggles start off and report clicks through Bullet_Switch.
		/// </summary>
		private void LoadBullet(UIToggle bulletToggle) {
			bulletToggle.State = false;

			bulletToggle.Switch += this.Bullet_Switch;
		}

		private void UnloadBullet(UIToggle bulletToggle) {
			bulletToggle.Switch -= this.Bullet_Switch;
		}

		private void BindBullet(UIToggle bulletToggle, UITooltip bulletToolip, FactionCard factionCard, int index) {
			string localizedTitle = DataUtils.GetLocalizedTitle(factionCard.FactionDefinition.Name);
			bulletToolip.Message = TextUtils.Localize("%EmpireScreenNextFactionChoicePanelFactionToggleDescription", localizedTitle);

			bulletToggle.UITransform.VisibleSelf = true;
		}

		private void UnbindBullet(UIToggle bulletToggle, UITooltip bulletTooltip) {
			bulletToggle.UITransform.VisibleSelf = false;
			bulletTooltip.Unbind();
		}

		/// <summary>
		/// Spaces cards one stride apart and centres them on zero. For example, 3 cards 200 wide
		/// with spacing 12 give 0, 212, 424, which shift to -212, 0, 212, so min is -212 and max is
		/// 212. Wrapping is enabled if 424 exceeds the group width. At least one card is required.
		/// </summary>
		private void ComputeRelativeAbscissa() {
			int numberOfFactions = this.currentFactionCards.Count;
			Array.Resize(ref this.allFactionCardsRelativeAbscissa, numberOfFactions);

			float factionCardWidth = this.factionCardSample.UITransform.Width;
			this.allFactionCardsRelativeAbscissa[0] = 0;
			for(int i = 1; i < numberOfFactions; i++) {
				this.allFactionCardsRelativeAbscissa[i] = i * (factionCardWidth + this.factionCardsSpacing);
			}

			float allCardsWidth = this.allFactionCardsRelativeAbscissa[numberOfFactions - 1];
			float shiftingOffset = allCardsWidth * 0.5f;
			for(int i = 0; i < numberOfFactions; i++) {
				this.allFactionCardsRelativeAbscissa[i] -= shiftingOffset;
			}

			this.minFactionCardRelativeAbscissa = this.allFactionCardsRelativeAbscissa[0];
			this.maxFactionCardRelativeAbscissa = this.allFactionCardsRelativeAbscissa[numberOfFactions - 1];

			this.readingHeadAbsoluteAbscissa = this.factionCardsGroup.Width * 0.5f;

			this.isGalleryWrapping = allCardsWidth > this.factionCardsGroup.Width;
		}

		/// <summary>
		/// Priority order: the remembered focus, then the empire's chosen next faction, then the
		/// first card that is not the current faction, and finally 0. If the chosen next faction
		/// has no card, a cancel order is posted. Because sorting puts the current faction first,
		/// the fallback is usually index 1.
		/// </summary>
		private int FindInitiallyFocusedCardIndex() {
			int index = -1;

			if(!StaticString.IsNullOrEmpty(this.NextFocusedFactionName))
				index = this.IndexOfFactionCard(this.NextFocusedFactionName);

			StaticString nextFactionName = GameUtils.GetCurrentEmpireInfo().NextFactionName;
			if(index < 0 && !StaticString.IsNullOrEmpty(nextFactionName)) {
				index = this.IndexOfFactionCard(Utils.GameUtils.GetCurrentEmpireInfo().NextFactionName);

				if(index < 0) {
					Diagnostics.LogError("LocalEmpire's NextFactionName looks invalid.");

					SandboxManager.PostOrder(new OrderCancelChangeFaction());
				}
			}

			if(index < 0) {
				StaticString currentFactionName = GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName;

				int openingNumberOfFactions = this.allNextFactionInfos.Length;
				for(int i = 0; i < openingNumberOfFactions; i++) {
					StaticString factionNameInCard = this.currentFactionCards[i].FactionDefinition.Name;

					if(factionNameInCard != currentFactionName)
						return i;
				}
			}

			return index >= 0 ? index : 0;
		}

		private int FindCardIndexClosestToReadingHead() {
			return this.FindCardIndexClosestToReadingHead(this.readingHeadAbscissa);
		}

		/// <summary>
		/// Wraps modulo the card count in a wrapping gallery and clamps otherwise. For example,
		/// with 5 cards, index 6 gives 1 when wrapping and 4 when not, and -1 gives 4 or 0.
		/// </summary>
		private int ClampFactionCardIndex(int index) {
			int numberOfCards = this.allFactionCardsRelativeAbscissa.Length;

			if(this.isGalleryWrapping) {
				while(index >= numberOfCards) {
					index -= numberOfCards;
				}

				while(index < 0) {
					index += numberOfCards;
				}
			}
			else
				index = Mathf.Clamp(index, 0, numberOfCards - 1);

			return index;
		}

		/// <summary>
		/// Without wrapping this is a plain clamp. With wrapping, the value is folded into [min,
		/// max] by whole spans, and the out count records the spans removed (positive) or added
		/// (negative). For example, with min -424 and max 424, a value of 1000 becomes 152 with a
		/// count of 1.
		/// </summary>
		private float ClampReadingHead(float value, out int signedAdjustmentsCount) {
			signedAdjustmentsCount = 0;

			if(!this.isGalleryWrapping)
				return Mathf.Clamp(value, this.minFactionCardRelativeAbscissa, this.maxFactionCardRelativeAbscissa);

			float size = this.maxFactionCardRelativeAbscissa - this.minFactionCardRelativeAbscissa;

			while(value > this.maxFactionCardRelativeAbscissa) {
				value -= size;
				signedAdjustmentsCount++;
			}

			while(value < this.minFactionCardRelativeAbscissa) {
				value += size;
				signedAdjustmentsCount--;
			}

			return value;
		}

		/// <summary>
		/// Uses a strict comparison, so ties go to the lower index. Returns -1 when there are no
		/// positions.
		/// </summary>
		private int FindCardIndexClosestToReadingHead(float abscissa) {
			int closestIndex = -1;

			float gap = float.MaxValue;
			int numberOfCards = this.allFactionCardsRelativeAbscissa.Length;
			for(int i = 0; i < numberOfCards; i++) {
				float distance = Mathf.Abs(abscissa - this.allFactionCardsRelativeAbscissa[i]);
				if(gap <= distance)
					continue;

				closestIndex = i;
				gap = distance;
			}

			return closestIndex;
		}

		/// <summary>
		/// Turns on only the matching toggle, including hidden spare toggles; -1 turns them all
		/// off.
		/// </summary>
		private void SetBulletState(int toggledIndex) {
			int numberOfBulletsInUse = this.allBulletToggles != null ? this.allBulletToggles.Length : 0;

			for(int i = 0; i < numberOfBulletsInUse; i++) {
				this.allBulletToggles[i].State = toggledIndex == i;
			}
		}

		/// <summary>
		/// Does nothing if already in the gallery. An animated switch reverses the selection
		/// animation and leaves showing the cards to SelectionAnimation_ActiveChanged. An instant
		/// switch resets the animation and shows the cards directly. The drag area, cards and
		/// bullets become interactive again.
		/// </summary>
		private void ShowGallery(bool instant = false) {
			if (this.currentMode == CurrentMode.Gallery)
				return;
			this.currentMode = CurrentMode.Gallery;

			if(!instant) {
				this.selectionAnimation.Controller.ReverseAnimations(true);

				this.AudioController.TryTriggerEvent(BeginHideConfirmation);
			}
			else {
				this.selectionAnimation.Controller.StartAnimations();
				this.selectionAnimation.Controller.ResetAnimations(true);

				this.ShowAllFactionCards();
			}

			if(this.highlightedFactionCardIndex >= 0)
				this.currentFactionCards[this.highlightedFactionCardIndex].SetConfirmationState(false, instant);

			this.selectionFactionDetailsPanel.Hide(instant);

			this.SetupDragAreaBlockedEvents(true);
			this.dragArea.UITransform.InteractiveSelf = true;
			this.factionCardsGroup.UITransform.InteractiveSelf = true;
			this.bulletsTable.UITransform.InteractiveSelf = true;
		}

		/// <summary>
		/// Does nothing if already confirming. If the empire's next faction differs from the
		/// highlighted card, meaning the choice was made outside this screen, that faction's card
		/// is highlighted first. The chosen card then enters its confirmation state, the selection
		/// details replace the gallery details, gallery input is disabled and the avatar costume
		/// follows the chosen faction.
		/// </summary>
		private void ShowConfirmation(bool instant = false) {
			StaticString nextFactionName = GameUtils.GetCurrentEmpireInfo().NextFactionName;
			StaticString highlightedFactionName = this.HighlightedFaction?.Name ?? StaticString.Empty;
			if (this.currentMode == CurrentMode.Confirmation)
				return;
			this.currentMode = CurrentMode.Confirmation;

			if(highlightedFactionName != nextFactionName) {
				Diagnostics.LogWarning($"The NextFactionName ('{nextFactionName}') is not the highlighted FactionCard ('{highlightedFactionName}'), meaning the next faction has not be selected by the screen. Who made the choice for you? (AI?)");

				int factionCardIndex = -1;
				int numberOfCards = this.currentFactionCards.Count;
				for(int i = 0; i < numberOfCards; i++) {
					if(this.currentFactionCards[i].NextFactionInfo.FactionDefinitionName == GameUtils.GetCurrentEmpireInfo().NextFactionName) {
						factionCardIndex = i;
						break;
					}
				}
				this.HighlightFactionCard(factionCardIndex);
			}

			if(!instant) {
				this.selectionAnimation.Controller.ReverseAnimations(false);

				this.AudioController.TryTriggerEvent(BeginShowConfirmation);
			}
			else {
				this.selectionAnimation.Controller.StartAnimations();
				this.selectionAnimation.Controller.ResetAnimations(false);

				this.HideAllFactionCardExceptNextFaction();
			}

			this.isCardDetailReduced = true;
			// Indexes with highlightedFactionCardIndex, which HighlightFactionCard above has just
			// set when the names differed.
			FactionCard newNextFactionCard = this.currentFactionCards[this.highlightedFactionCardIndex];
			newNextFactionCard.SetConfirmationState(true, instant);

			this.factionDetailsPanel.Hide(false);

			this.selectionFactionDetailsPanel.Bind(this.HighlightedFaction);
			this.selectionFactionDetailsPanel.Show(instant);

			this.SetupDragAreaBlockedEvents(false);

			this.dragArea.UITransform.InteractiveSelf = false;
			this.factionCardsGroup.UITransform.InteractiveSelf = false;
			this.bulletsTable.UITransform.InteractiveSelf = false;

			if (newNextFactionCard.FactionDefinition != null)
				Presentation.Presentation.PresentationAvatarController.SetLocalPlayerCostumeAffinityOverride(newNextFactionCard.FactionDefinition.AvatarCostumeVisualAffinity.ElementName);
		}

		/// <summary>
		/// Derives every button's visibility and interactivity from the empire state, pending
		/// tickets, the selection animation and the end-turn UI lock. Faction data is read from
		/// allNextFactionInfos at the highlighted card index.
		/// </summary>
		private void RefreshButtonsState() {
			ref EmpireInfo currentEmpire = ref GameUtils.GetCurrentEmpireInfo();
			bool hasNextFaction = !StaticString.IsNullOrEmpty(currentEmpire.NextFactionName);
			bool hasConfirmedNextFaction = hasNextFaction && currentEmpire.IsNextFactionConfirmed;
			bool isChangeOrCancelPending = this.AnyOrderPending;

			// While the selection animation runs, both the gallery and the confirmation controls
			// stay visible so they can animate.
			bool isReadingHeadAnimating = this.selectionAnimation.Controller.IsAnyItemInProgress();

			bool isUILocked = Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;

			this.confirmCancelButtonsGroup.VisibleSelf = !hasConfirmedNextFaction;
			this.changeConfirmGroup.VisibleSelf = hasConfirmedNextFaction;
			this.nextButton.UITransform.VisibleSelf = this.currentMode == CurrentMode.Gallery || isReadingHeadAnimating;
			this.previousButton.UITransform.VisibleSelf = this.currentMode == CurrentMode.Gallery || isReadingHeadAnimating;

			this.nextButton.UITransform.InteractiveSelf = !hasNextFaction && !isChangeOrCancelPending && !isReadingHeadAnimating;
			this.previousButton.UITransform.InteractiveSelf = !hasNextFaction && !isChangeOrCancelPending && !isReadingHeadAnimating;

			this.adoptButton.UITransform.VisibleSelf = this.currentMode == CurrentMode.Gallery || isReadingHeadAnimating;

			bool isHighlighted = this.highlightedFactionCardIndex >= 0;
			bool isAvailable = isHighlighted && this.allNextFactionInfos.Data[this.highlightedFactionCardIndex].Status == FactionStatus.Available;
			bool isCurrentFaction = isHighlighted && this.allNextFactionInfos.Data[this.highlightedFactionCardIndex].Status == FactionStatus.CurrentFaction;
			// Adopt is enabled only when the status equals Available exactly, with no order
			// pending, no animation and no UI lock.
			this.adoptButton.UITransform.InteractiveSelf = isAvailable && !isChangeOrCancelPending && !isReadingHeadAnimating && !isUILocked;

			StaticString highlightedFactionName = isHighlighted ? this.allNextFactionInfos.Data[this.highlightedFactionCardIndex].FactionDefinitionName : StaticString.Empty;
			this.adoptButton.Stamp.ClearTags();
			this.confirmButton.Stamp.ClearTags();
			// Highlighting the current faction changes the button from adopt to transcend, with a
			// matching tutorial tag. When the highlighted faction is already the chosen one
			// (CurrentFaction status), the tutorial tag is placed on the confirm button instead.
			if(highlightedFactionName == GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName) {
				this.adoptButton.Text = TextUtils.Localize("%TranscendCultureButtonTitle");
				this.adoptButtonTooltip.Message = TextUtils.Localize("%TranscendCultureButtonDescription");

				if(isAvailable || isCurrentFaction)
					this.adoptButton.Stamp.AddTag(HelpLayerTags.CultureFreeTag);
				else
					this.adoptButton.Stamp.AddTag(HelpLayerTags.CultureNotFreeTag);

				if(isAvailable)
					this.adoptButton.Stamp.AddTag(TutorialTags.CivChangeTranscendButtonTag);
				if(isCurrentFaction)
					this.confirmButton.Stamp.AddTag(TutorialTags.CivChangeTranscendButtonTag);
			}
			else {
				this.adoptButton.Text = TextUtils.Localize("%AdoptCultureButtonTitle");
				this.adoptButtonTooltip.Message = TextUtils.Localize("%AdoptCultureButtonDescription");

				if(isAvailable || isCurrentFaction)
					this.adoptButton.Stamp.AddTag(HelpLayerTags.CultureFreeTag);
				else
					this.adoptButton.Stamp.AddTag(HelpLayerTags.CultureNotFreeTag);

				if(isAvailable)
					this.adoptButton.Stamp.AddTag(TutorialTags.CivChangeAdoptButtonTag);
				if(isCurrentFaction)
					this.confirmButton.Stamp.AddTag(TutorialTags.CivChangeAdoptButtonTag);
			}

			this.changeConfirmGroup.VisibleSelf = hasConfirmedNextFaction;
			// This later assignment is the one that takes effect: confirm and cancel are shown
			// only in confirmation mode or mid-animation, and never once the choice is confirmed.
			this.confirmCancelButtonsGroup.VisibleSelf = !hasConfirmedNextFaction && (this.currentMode == CurrentMode.Confirmation || isReadingHeadAnimating);

			this.confirmButton.UITransform.InteractiveSelf = !isChangeOrCancelPending && !isReadingHeadAnimating && !isUILocked;
			this.cancelButton.UITransform.InteractiveSelf = !isChangeOrCancelPending && !isReadingHeadAnimating && !isUILocked;

			this.changeConfirmInstructions.UITransform.VisibleSelf = !hasConfirmedNextFaction && Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn && !WindowsUtils.MandatoriesController.AnyActiveMandatory();
			Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(true);
		}

		/// <summary>
		/// Runs the fling in fixed 1/30 s steps, removing startSpeed times damping per second. With
		/// damping 0.9 it stops after about 1.1 s, covering about startSpeed / 1.8 units, so 900
		/// units/s travels about 500. The head moves against the drag direction, and a non-wrapping
		/// gallery stops at its ends.
		/// </summary>
		private float SimulateInertiaOnReadingHead() {
			float startSpeed = Mathf.Min(Mathf.Abs(this.draggingSpeed), this.maxDragSpeed);
			float inertedAbscissa = this.readingHeadAbscissa;

			float speed = startSpeed;
			float deltaTime = 1.0f / 30.0f;
			float speedSign = Mathf.Sign(this.draggingSpeed);
			while(speed > float.Epsilon) {
				speed -= startSpeed * this.dragDamping * deltaTime;
				inertedAbscissa -= speedSign * speed * deltaTime;

				if(!this.isGalleryWrapping) {
					if(inertedAbscissa > this.maxFactionCardRelativeAbscissa)
						return this.maxFactionCardRelativeAbscissa;
					if(inertedAbscissa < this.minFactionCardRelativeAbscissa)
						return this.minFactionCardRelativeAbscissa;
				}
			}
			return inertedAbscissa;
		}

		/// <summary>
		/// Starts from the animator's target rather than its current value, so repeated clicks add
		/// up. The target is folded into one span to find its card, the index is offset and
		/// wrapped, and the removed spans plus whole laps from offset / count are added back. In a
		/// wrapping gallery, a result lying behind the requested direction is pushed one span
		/// further so the head keeps moving that way. Tutorial interaction is reported with the
		/// next button's stamp for every cause.
		/// </summary>
		private void MoveToNextFactionCard(int offset, CauseOfMove causeOfMove) {
			if(offset == 0)
				return;

			int offsetDirection = (int) Mathf.Sign(offset);

			int numberOfFactions = this.allNextFactionInfos.Length;

			int virtualCardsUsedRoundTrips = 0;
			float closestRelativeAbscissa = this.ClampReadingHead(this.readingHeadAnimator.Target, out virtualCardsUsedRoundTrips);
			int closestCardIndex = this.FindCardIndexClosestToReadingHead(closestRelativeAbscissa);

			int newCardIndex = this.ClampFactionCardIndex(closestCardIndex + offset);
			virtualCardsUsedRoundTrips += offset / numberOfFactions;

			float gotoAbscissa = this.allFactionCardsRelativeAbscissa[newCardIndex];
			if(this.isGalleryWrapping) {
				gotoAbscissa += virtualCardsUsedRoundTrips * (this.maxFactionCardRelativeAbscissa - this.minFactionCardRelativeAbscissa);

				float currentAnimationOffsetSign = Mathf.Sign(gotoAbscissa - this.readingHeadAnimator.Target);
				if(currentAnimationOffsetSign != offsetDirection)
					gotoAbscissa += offsetDirection * (this.maxFactionCardRelativeAbscissa - this.minFactionCardRelativeAbscissa);
			}

			if(!Mathf.Approximately(this.readingHeadAnimator.Target, gotoAbscissa)) {
				this.AnimateReadingHeadToPosition(gotoAbscissa, causeOfMove);
			}

			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.nextButton.Stamp);
		}

		private void AnimateReadingHeadToFaction(int focusedIndex, CauseOfMove newCauseOfMove, float speed = -1.0f) {
			this.AnimateReadingHeadToPosition(this.allFactionCardsRelativeAbscissa[focusedIndex], newCauseOfMove, speed);
		}

		/// <summary>
		/// A negative speed selects the standard speed. A change of cause runs OnCauseOfMoveChanged
		/// first, which removes the current highlight before the head starts moving. Speed is set
		/// on every call because the animator keeps the last value.
		/// </summary>
		private void AnimateReadingHeadToPosition(float position, CauseOfMove newCauseOfMove, float speed = -1.0f) {
			if(speed < 0.0f)
				speed = this.standardAbscissaSpeed;

			if(this.causeOfMove != newCauseOfMove) {
				this.causeOfMove = newCauseOfMove;
				this.OnCauseOfMoveChanged();
			}

			this.readingHeadAnimator.Speed = speed;
			this.readingHeadAnimator.AnimateTo(position, false);
		}

		/// <summary>
		/// Formats the positions as a bracketed, comma-separated list.
		/// </summary>
		private string Debug_PrintAbscissas() {
			string log = string.Empty;

			int numberOfAbscissas = this.allFactionCardsRelativeAbscissa?.Length ?? 0;
			for(int i = 0; i < numberOfAbscissas; i++) {
				if(!string.IsNullOrEmpty(log))
					log += ", ";

				log += this.allFactionCardsRelativeAbscissa[i].ToString();
			}

			return $"[{log}]";
		}

		/// <summary>
		/// Always clamps to [min, max], even in a wrapping gallery, then hands the value to the
		/// animator with its second argument true.
		/// </summary>
		private void SetAbscissa(float abscissa) {
			float clampedAbscissa = Mathf.Clamp(abscissa, this.minFactionCardRelativeAbscissa, this.maxFactionCardRelativeAbscissa);
			this.readingHeadAnimator.AnimateTo(clampedAbscissa, true);
		}

		/// <summary>
		/// Wraps first so the positions are current, then places each card at its relative position
		/// plus (centre minus head). For example, with the head at 212 and the centre at 500, the
		/// card at 212 lands at X 500. SwitchCard plays when a card that sat exactly at the centre
		/// moves away.
		/// </summary>
		private void RefreshAllFactionCardsPosition() {
			int numberOfFactions = this.allNextFactionInfos.Length;

			if(this.isGalleryWrapping) {
				this.WrapCardsIfNecessary();
			}

			float shitfOffset = this.readingHeadAbsoluteAbscissa - this.readingHeadAbscissa;
			for(int i = 0; i < numberOfFactions; i++) {
				float previousAbscissa = this.currentFactionCards[i].UITransform.X;
				float newAbscissa = this.allFactionCardsRelativeAbscissa[i] + shitfOffset;

				bool wasReadingHead = Mathf.Abs(previousAbscissa - this.readingHeadAbsoluteAbscissa) < float.Epsilon;
				bool isReadingHead = Mathf.Abs(newAbscissa - readingHeadAbsoluteAbscissa) < float.Epsilon;
				if(wasReadingHead && !isReadingHead) {
					this.AudioController.TryTriggerEvent(SwitchCard);
				}

				this.currentFactionCards[i].UITransform.X = this.allFactionCardsRelativeAbscissa[i] + shitfOffset;
			}
		}

		/// <summary>
		/// When the head has drifted more than one stride past an end, every position is rotated by
		/// one index. Each card then moves one stride in relative space while the head and the
		/// animation shift by the same stride, so on screen only the card at the far end jumps to
		/// the opposite end. This repeats until the head is within a stride, and gives up with an
		/// error after more rotations than there are cards.
		/// </summary>
		private void WrapCardsIfNecessary() {
			int numberOfFactions = this.allNextFactionInfos.Length;

			float currentMinAbscissa = this.minFactionCardRelativeAbscissa - this.readingHeadAbscissa;
			float currentMaxAbscissa = this.maxFactionCardRelativeAbscissa - this.readingHeadAbscissa;

			float stride = this.factionCardSample.UITransform.Width + this.factionCardsSpacing;
			bool loop = false;
			int loopCount = 0;
			do {
				loop = false;
				if(currentMinAbscissa < this.minFactionCardRelativeAbscissa - stride) {
					//Wrapping to the left

					float rightMostAbscissa = this.allFactionCardsRelativeAbscissa[numberOfFactions - 1];
					for(int i = numberOfFactions - 2; i >= 0;i--) {
						this.allFactionCardsRelativeAbscissa[i + 1] = this.allFactionCardsRelativeAbscissa[i];
					}
					this.allFactionCardsRelativeAbscissa[0] = rightMostAbscissa;
					this.readingHeadAbscissa -= stride;

					this.readingHeadAnimator.ShiftAnimation(-stride);

					currentMinAbscissa += stride;
					currentMaxAbscissa += stride;

					loop = true;
				}
				else if(currentMaxAbscissa > this.maxFactionCardRelativeAbscissa + stride) {
					//Wrapping to the right
					float leftMostAbscissa = this.allFactionCardsRelativeAbscissa[0];
					for(int i = 1; i < numberOfFactions; i++) {
						this.allFactionCardsRelativeAbscissa[i - 1] = this.allFactionCardsRelativeAbscissa[i];
					}
					this.allFactionCardsRelativeAbscissa[numberOfFactions - 1] = leftMostAbscissa;
					this.readingHeadAbscissa += stride;

					this.readingHeadAnimator.ShiftAnimation(stride);

					currentMinAbscissa -= stride;
					currentMaxAbscissa -= stride;

					loop = true;
				}

				if(loop) {
					loopCount++;

					if(loopCount > numberOfFactions) {
						Diagnostics.LogError("Infinite loop?");
						return;
					}
				}

			} while(loop);
		}

		/// <summary>
		/// At rest, the card nearest the head is highlighted and the details panel is bound to it,
		/// expanded or reduced according to isCardDetailReduced. When movement starts, the
		/// previously highlighted card is reduced and unhighlighted and both detail panels hide.
		/// Buttons are refreshed in both cases.
		/// </summary>
		private void OnCauseOfMoveChanged() {
			if(this.causeOfMove == CauseOfMove.None) {
				this.highlightedFactionCardIndex = this.FindCardIndexClosestToReadingHead();
				FactionCard highlightedCard = this.currentFactionCards[this.highlightedFactionCardIndex];

				highlightedCard.SetHighlighted(true);

				this.factionDetailsPanel.Bind(highlightedCard.FactionDefinition);
				this.factionDetailsPanel.UpdateVisibility(!this.isCardDetailReduced);
				highlightedCard.SetReduced(this.isCardDetailReduced);

				this.RefreshButtonsState();
			}
			else if(this.highlightedFactionCardIndex >= 0) {
				FactionCard highlightedCard = this.currentFactionCards[this.highlightedFactionCardIndex];

				highlightedCard.SetReduced(true);
				highlightedCard.SetHighlighted(false);

				this.factionDetailsPanel.Hide(true);
				this.selectionFactionDetailsPanel.Hide(true);

				this.highlightedFactionCardIndex = -1;

				this.RefreshButtonsState();
			}
		}

		/// <summary>
		/// Adds or removes left-mouse-down and scroll events from the drag area's blocking mask,
		/// leaving other mask bits unchanged.
		/// </summary>
		private void SetupDragAreaBlockedEvents(bool blockMouseEvents) {
			UIEventBlockingMask eventsToBlockOnDrag = UIEventBlockingMask.LeftMouseDown | UIEventBlockingMask.MouseScroll;

			if(blockMouseEvents)
				this.dragArea.BlockedEvents |= eventsToBlockOnDrag;
			else
				this.dragArea.BlockedEvents &= ~eventsToBlockOnDrag;
		}

		private void FactionCard_HighlightRequested(FactionCard card) {
			int cardIndex = this.currentFactionCards.IndexOf(card);

			// Clicking the card that is already highlighted does not move the head.
			if(cardIndex != this.highlightedFactionCardIndex) {
				this.AnimateReadingHeadToFaction(cardIndex, CauseOfMove.CardClick);
			}
		}

		private void FactionCard_CardReductionStateChangeRequested(FactionCard card, bool isReduced) {
			int cardIndex = this.currentFactionCards.IndexOf(card);

			// Stored even when the card is not highlighted, so the next highlight uses the same
			// choice.
			this.isCardDetailReduced = isReduced;
			if(cardIndex == this.highlightedFactionCardIndex) {
				this.factionDetailsPanel.UpdateVisibility(!this.isCardDetailReduced);
				card.SetReduced(this.isCardDetailReduced);
			}
		}

		/// <summary>
		/// Maps the toggle back to its index, ignores the bullet that is already highlighted, and
		/// sets the bullet state before animating so the clicked bullet lights at once.
		/// </summary>
		private void Bullet_Switch(IUIToggle bulletToggle, bool state) {
			int index = Array.IndexOf(this.allBulletToggles, bulletToggle);
			if(index == this.highlightedFactionCardIndex)
				return;

			this.SetBulletState(index);
			this.AnimateReadingHeadToFaction(index, CauseOfMove.BulletClick);
		}

		private void DragArea_MouseScroll(IUIControl source, float value) {
			if(this.causeOfMove == CauseOfMove.Drag)
				return;

			// The scroll value is negated and truncated, so scrolling up moves to earlier cards
			// and a magnitude below 1 gives an offset of 0, which MoveToNextFactionCard ignores.
			this.MoveToNextFactionCard(-(int) value, CauseOfMove.Scroll);
		}

		private void DragArea_AxisUpdate2D(IUIControl source, Vector2 value) {
			if(this.causeOfMove == CauseOfMove.Drag)
				return;

			// Axis input is ignored while the head animates, then limited to scrollsPerSecond
			// steps.
			if (this.readingHeadAnimator.InProgress)
				return;

			int offset = DiscreteScrollUtils.GetScrollHorizontalStep(value);
			if(offset == 0)
				return;

			if(!DiscreteScrollUtils.ShouldDiscreteScroll(this.lastScrollTime, this.scrollsPerSecond))
				return;

			this.lastScrollTime = DateTime.Now;
			this.MoveToNextFactionCard(offset, CauseOfMove.Scroll);
		}

		private void PreviousButton_LeftClick(IUIButton button) {
			if(this.causeOfMove == CauseOfMove.Drag)
				return;

			this.MoveToNextFactionCard(-1, CauseOfMove.NextPreviousButtons);
		}

		private void NextButton_LeftClick(IUIButton button) {
			if(this.causeOfMove == CauseOfMove.Drag)
				return;

			this.MoveToNextFactionCard(1, CauseOfMove.NextPreviousButtons);
		}

		private void DragArea_LeftMouseDown(IUIControl source, Vector2 mousePosition) {
			// Unblocks these events for the press; DragStart blocks them again once a drag begins.
			this.SetupDragAreaBlockedEvents(false);
		}

		private void DragArea_MouseLeave(IUIControl source, Vector2 position) {
			if(this.causeOfMove == CauseOfMove.Drag)
				this.DragArea_DragComplete(source as UIDragArea, position);
		}

		private void DragArea_DragStart(IUIDragArea source, Vector2 position) {
			this.SetupDragAreaBlockedEvents(true);

			int numberOfCards = this.allNextFactionInfos.Length;
			for(int i = 0; i < numberOfCards; i++) {
				// Clears each card's button interaction state so a press that becomes a drag does
				// not stay on a card.
				this.currentFactionCards[i].ResetButtonInteractivityState();
			}

			this.causeOfMove = CauseOfMove.Drag;
			this.OnCauseOfMoveChanged();
		}

		private void DragArea_DragMove(IUIDragArea source, Vector2 positionStart, Vector2 distanceSinceLastFrame) {
			if(this.causeOfMove != CauseOfMove.Drag)
				return;

			// Speed in units per second for the inertia simulation. The head moves opposite to the
			// pointer so the cards follow it, clamped to [min, max] by SetAbscissa.
			this.draggingSpeed = distanceSinceLastFrame.x / Time.deltaTime;
			this.SetAbscissa(this.readingHeadAbscissa - distanceSinceLastFrame.x);
		}

		private void DragArea_DragComplete(IUIDragArea source, Vector2 position) {
			if(this.causeOfMove != CauseOfMove.Drag)
				return;

			if(this.dragDamping <= 0.0f) {
				Diagnostics.LogError("DragDamping '{0}' is invalid. Should be greater than 0. Inertia not applied.", this.dragDamping);

				this.AnimateReadingHeadToFaction(this.FindCardIndexClosestToReadingHead(), CauseOfMove.Inertia);
			}
			else {
				// Simulates the fling, folds the landing point into one span, snaps to the nearest
				// card, then adds the removed spans back so the snap continues in the fling's
				// direction across a wrap.
				float inertedReadingHeadAbscissa = this.SimulateInertiaOnReadingHead();

				int signedAdjustmentsCount = 0;
				float inertAbsciss = this.ClampReadingHead(inertedReadingHeadAbscissa, out signedAdjustmentsCount);
				int gotoCardIndex = this.FindCardIndexClosestToReadingHead(inertAbsciss);
				float stride = this.maxFactionCardRelativeAbscissa - this.minFactionCardRelativeAbscissa;
				float gotoAbscissa = this.allFactionCardsRelativeAbscissa[gotoCardIndex] + signedAdjustmentsCount * stride;

				float animationSpeed = Mathf.Clamp(Mathf.Abs(this.draggingSpeed), this.minDragSpeed, this.maxDragSpeed);
				this.AnimateReadingHeadToPosition(gotoAbscissa, CauseOfMove.Inertia, animationSpeed);

				this.draggingSpeed = -1.0f;
			}
		}

		private void FactionDetailsPanel_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState newVisibility, UIAbstractShowable.VisibilityState oldVisibility) {
			if(!this.Shown)
				return;

			// Details stay bound while a card is highlighted and are unbound only when nothing is.
			if(newVisibility == UIAbstractShowable.VisibilityState.Hidden) {
				if(this.highlightedFactionCardIndex < 0)
					this.factionDetailsPanel.Unbind();

				Presentation.Presentation.PresentationTutorialController?.ForceRefreshTutorialWindow(false);
			}
			else if(newVisibility == UIAbstractShowable.VisibilityState.Shown) {
				// The highlighted card expands once the details panel is fully shown, and every
				// card reduces as the panel starts hiding.
				this.currentFactionCards[this.highlightedFactionCardIndex].SetReduced(false);
			}
			else if(newVisibility == UIAbstractShowable.VisibilityState.ShowInProgress) {
				Presentation.Presentation.PresentationTutorialController?.ForceRefreshTutorialWindow(false);
			}
			else if(newVisibility == UIAbstractShowable.VisibilityState.HideInProgress) {
				int numberOfFactions = this.allNextFactionInfos.Length;
				for(int i = 0; i < numberOfFactions; i++)
					this.currentFactionCards[i].SetReduced(true);
			}
		}

		private void SelectionFactionDetailsPanel_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility) {
			if(oldVisibility == UIAbstractShowable.VisibilityState.ShowInProgress || oldVisibility == UIAbstractShowable.VisibilityState.Hidden)
				Presentation.Presentation.PresentationTutorialController?.ForceRefreshTutorialWindow(false);

			// Details are unbound once the selection panel is fully hidden.
			if(newVisibility == UIAbstractShowable.VisibilityState.Hidden)
				this.selectionFactionDetailsPanel.Unbind();
		}

		private void SelectionAnimation_ActiveChanged(bool active) {
			// Does nothing without a game snapshot.
			if(Interop.Snapshots.GameSnapshot == null)
				return;

			// When the selection animation stops in confirmation mode, only the chosen card stays
			// visible. When it starts in gallery mode, all cards are shown. Buttons are refreshed
			// because their state depends on whether the animation runs.
			if(!active) {
				if(this.currentMode == CurrentMode.Confirmation)
					this.HideAllFactionCardExceptNextFaction();
			}
			else if(this.currentMode == CurrentMode.Gallery)
				this.ShowAllFactionCards();

			this.RefreshButtonsState();
		}

		private void ShowAllFactionCards() {
			int numberOfFactions = this.currentFactionCards.Count;
			for(int i = 0; i < numberOfFactions; i++)
				this.currentFactionCards[i].UITransform.VisibleSelf = true;
		}

		private void HideAllFactionCardExceptNextFaction() {
			int numberOfFactions = this.currentFactionCards.Count;
			for(int i = 0; i < numberOfFactions; i++) {
				FactionCard card = this.currentFactionCards[i];
				// Compares against the empire's next faction, not the highlighted card.
				card.UITransform.VisibleSelf = card.FactionDefinition.Name == GameUtils.GetCurrentEmpireInfo().NextFactionName;
			}
		}

		#region Orders
		/// <summary>
		/// Tracks the order so AnyOrderPending disables input until one of the three callbacks
		/// clears the ticket.
		/// </summary>
		private void SendChangeOrder(StaticString factionName) {
			this.changeFactionTicket = SandboxManager.PostAndTrackOrder(new OrderChangeFaction() {
				NextFactionName = factionName
			});
			this.changeFactionTicket.UponCompletion(this.OrderChangeFaction_UponCompletion)
				.UponCancel(this.OrderChangeFaction_UponCancel)
				.UponException(this.OrderChangeFaction_UponException);

			this.RefreshButtonsState();
		}

		/// <summary>
		/// Only a change order still pending can be cancelled. Its UponCancel callback then clears
		/// the ticket and dirties the panel.
		/// </summary>
		private bool TryCancelChangeOrder() {
			if(this.changeFactionTicket != null && this.changeFactionTicket.Status == AsyncStatus.Pending) {
				this.changeFactionTicket.Cancel();
				return true;
			}
			return false;
		}

		private void SendConfirmOrder() {
			this.confirmTicket = SandboxManager.PostAndTrackOrder(new OrderConfirmChangeFaction());
			this.confirmTicket.UponCompletion(this.OrderConfirmChangeFaction_UponCompletion)
				.UponCancel(this.OrderConfirmChangeFaction_UponCancel)
				.UponException(this.OrderConfirmChangeFaction_UponException);

			this.RefreshButtonsState();
		}

		private void SendCancelOrder() {
			this.cancelTicket = SandboxManager.PostAndTrackOrder(new OrderCancelChangeFaction());
			this.cancelTicket.UponCompletion(this.OrderCancelChangeFaction_UponCompletion)
				.UponCancel(this.OrderCancelChangeFaction_UponCancel)
				.UponException(this.OrderCancelChangeFaction_UponException);

			this.RefreshButtonsState();
		}

		private void PresentationUIController_UILockedByEndTurnChange(bool value) {
			if(this.Shown)
				this.RefreshButtonsState();
		}

		private void AdoptButton_LeftClick(IUIButton source) {
			// The adopt button is interactive only when a card is highlighted, so the index is
			// valid here.
			this.SendChangeOrder(this.allNextFactionInfos.Data[this.highlightedFactionCardIndex].FactionDefinitionName);
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.adoptButton.Stamp);
		}

		private void ConfirmButton_LeftClick(IUIButton source) {
			this.SendConfirmOrder();
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.confirmButton.Stamp);

			// After confirming, each unread unlocked-faction notification or reminder is marked
			// read through a separate, untracked order.
			int numberOfNotifications = Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications.Count;
			for(int i = 0; i < numberOfNotifications; i++) {
				Interop.Notification notification = Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[i];
				if(typeof(UnlockedFactionEvolutionNotificationData) == notification.NotificationDataType || typeof(UnlockedFactionEvolutionReminderNotificationData) == notification.NotificationDataType) {
					if (notification.NotificationStatus != NotificationStatus.Read)
						Sandbox.SandboxManager.PostOrder(new OrderChangeNotificationStatus {
							NotificationId = notification.NotificationId,
							NewStatus = NotificationStatus.Read,
						});
				}
			}
		}

		private void CancelButton_LeftClick(IUIButton source) {
			this.SendCancelOrder();
		}

		private void OrderChangeFaction_UponCompletion() {
			this.changeFactionTicket = null;

			// If the panel closed before the change completed, the new choice is reverted.
			if(!this.Shown) {
				Diagnostics.LogWarning("NextFactionChoicePanel is closed but a Faction is now locked by the Player. Cancelling.");
				this.SendCancelOrder();
			}
		}

		private void OrderChangeFaction_UponCancel() {
			this.changeFactionTicket = null;
			this.Dirtyfy();
		}

		private void OrderChangeFaction_UponException(Exception e) {
			Diagnostics.LogException(e);

			this.changeFactionTicket = null;
			this.Dirtyfy();
		}

		private void OrderConfirmChangeFaction_UponCompletion() {
			this.confirmTicket = null;

			// If the next era can be reached, the empire can end its turn and no mandatory window
			// is open, the empire is marked ready. EmpireScreen is hidden in every case.
			if(ScenarioUtils.CanTransitionToEra(Interop.Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex + 1)
				&& Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CanEndTurn
				&& !WindowsUtils.MandatoriesController.AnyActiveMandatory()) {
				Sandbox.SandboxManager.PostOrder(new OrderEmpireReady());
			}

			WindowsUtils.HideWindow<EmpireScreen>();
		}

		private void OrderConfirmChangeFaction_UponCancel() {
			this.confirmTicket = null;
			this.Dirtyfy();
		}

		private void OrderConfirmChangeFaction_UponException(Exception e) {
			Diagnostics.LogException(e);

			this.confirmTicket = null;
			this.Dirtyfy();
		}

		private void OrderCancelChangeFaction_UponCompletion() {
			this.cancelTicket = null;
		}

		private void OrderCancelChangeFaction_UponCancel() {
			this.cancelTicket = null;
			this.Dirtyfy();
		}

		private void OrderCancelChangeFaction_UponException(Exception e) {
			Diagnostics.LogException(e);

			this.cancelTicket = null;
			this.Dirtyfy();
		}
		#endregion

		private void CloseButton_LeftClick(IUIButton source) {
			this.Hide(false);
		}

		/// <summary>
		/// True when the position, folded into one span, lies within float epsilon of a card
		/// position.
		/// </summary>
		private bool IsValidReadingHeadPosition(float position) {
			int signedAdjustmentsCount = 0;
			float clampedPosition = this.ClampReadingHead(position, out signedAdjustmentsCount);

			int numberOfCards = this.allNextFactionInfos.Length;
			for(int i = 0; i < numberOfCards; i++) {
				if(Mathf.Abs(this.allFactionCardsRelativeAbscissa[i] - clampedPosition) < float.Epsilon) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Bullet clicks keep bullets from tracking the head. Drag lasts until release, and the
		/// other causes end when the animator stops.
		/// </summary>
		private enum CauseOfMove {
			None,
			BulletClick,
			CardClick,
			Scroll,
			Drag,
			Inertia,
			NextPreviousButtons
		}

		private enum CurrentMode
		{
			/// <summary>
			/// Invalid after a hide, so the next show always applies its mode.
			/// </summary>
			Invalid,
			Gallery,
			Confirmation,
		}
	}
}
