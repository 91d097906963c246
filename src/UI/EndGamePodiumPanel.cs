using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;

using UnityEngine;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// Podium of the top two or three ranked players. Places are revealed by named events from the
	/// current artwork group's show and hide animators, and Hide reports completion when that group
	/// reaches Hidden.
	/// </summary>
	public class EndGamePodiumPanel : UIComponent {
		#region UIElements
		[SerializeField]
		private UITable1D placesTable = null;

		[SerializeField]
		private EndGamePodiumPanel_Place placeSample = null;

		private EndGamePodiumPanel_Place[] placesByRank = null;

		[Header("3 Players")]
		[SerializeField]
		private UIShowable artworkGroup3Players = null;

		[SerializeField]
		private UIAbstractImage leftArtwork3Players = null;

		[SerializeField]
		private UIAbstractImage centerArtwork3Players = null;

		[SerializeField]
		private UIAbstractImage rightArtwork3Players = null;

		[Header("2 Players")]
		[SerializeField]
		private UIShowable artworkGroup2Players = null;

		[SerializeField]
		private UIAbstractImage leftArtwork2Players = null;

		[SerializeField]
		private UIAbstractImage rightArtwork2Players = null;
		#endregion

		#region Private variables
		private Action hideEnded = null;
		/// <summary>
		/// 2 or 3 selects a podium layout; 0 or 1 means no artwork group, so Show and Hide only
		/// toggle the container.
		/// </summary>
		private int podiumSize = 0;
		#endregion

		#region UIComponent lifecycle
		/// <summary>
		/// The old artwork group is unbound before podiumSize changes, because
		/// GetCurrentArtworkGroup picks the group from podiumSize.
		/// </summary>
		public void Bind() {
			this.UITransform.VisibleSelf = false;

			// Unbind artwork group visibility management
			this.UnbindArworkGroup();

			// Get children players
			this.placesTable.UITransform.ReserveChildren(3, this.placeSample.transform, "Item");
			// Three places are reserved whatever the player count, so index 2 exists even on a
			// two-player podium and stays hidden there.
			this.placesByRank = this.placesTable.GetComponentsInChildren<EndGamePodiumPanel_Place>();

			// Get snapshot
			EndGameSnapshot.Data endGameData = Snapshots.EndGameSnapshot.PresentationData;

			// Get number of players
			int finalPlayerCount = endGameData.FinalFamePerEmpireIndex?.Length ?? 0;

			// Set podium size (how many places)
			this.podiumSize = Mathf.Min(finalPlayerCount, 3);

			// Disable table while placing
			this.placesTable.enabled = false;

			// Get tools to place players
			float containerWidth = this.placesTable.UITransform.Width;
			// X values below are pivots: the left place's right edge and the right place's left
			// edge sit spacing/2 from the centre. With width 1000, spacing 20 and place 200, a
			// two-player podium puts them at 390 and 610.
			float spacing = this.placesTable.Spacing;
			float placeWidth = this.placeSample.UITransform.Width;

			// Place based on podium size
			if (this.podiumSize == 2) {
				// Place left part of the podium
				this.placesByRank[0].Bind(
					1,
					endGameData.RankedEmpireIndexes[0],
					endGameData,
					this.leftArtwork2Players
					);

				// Place right part of the podium
				this.placesByRank[1].Bind(
					2,
					endGameData.RankedEmpireIndexes[1],
					endGameData,
					this.rightArtwork2Players
					);

				// Set x position
				this.placesByRank[0].UITransform.X = (containerWidth - spacing - placeWidth) / 2f; // Left pivot
				// Two players: first place on the left, second on the right, using the two-player
				// artwork.
				this.placesByRank[1].UITransform.X = (containerWidth + spacing + placeWidth) / 2f; // Right pivot

			} else if (this.podiumSize == 3) {
				// Place center part of the podium (first place)
				this.placesByRank[0].Bind(
					1,
					endGameData.RankedEmpireIndexes[0],
					endGameData,
					this.centerArtwork3Players
					);

				// Place left part of the podium (second place)
				this.placesByRank[1].Bind(
					2,
					endGameData.RankedEmpireIndexes[1],
					endGameData,
					this.leftArtwork3Players
					);

				// Place right part of the podium (third place)
				this.placesByRank[2].Bind(
					3,
					endGameData.RankedEmpireIndexes[2],
					endGameData,
					this.rightArtwork3Players
					);

				// Set x position
				this.placesByRank[0].UITransform.X = containerWidth / 2f; // First place pivot
				// Three players: first place is centred at 500 with the example numbers. Second
				// and third sit at 290 and 710, so they are a place width plus spacing either side
				// of it.
				this.placesByRank[1].UITransform.X = (containerWidth - spacing) / 2f - placeWidth; // Left pivot
				this.placesByRank[2].UITransform.X = (containerWidth + spacing) / 2f + placeWidth; // Right pivot
			}

			// Bind artwork visibility management
			this.BindArtworkGroup();

			// Hide all places by default
			this.ChangePlacesVisibility(this.placesByRank.Length, false, true);
		}

		/// <summary>
		/// Events are unbound while podiumSize still names the bound group; it is reset only
		/// afterwards.
		/// </summary>
		public void Unbind() {
			// Unbind all places
			for (int i = 0, imax = this.placesByRank?.Length ?? 0; i < imax; i++) {
				this.placesByRank[i].Unbind();
			}
			this.placesByRank = null;

			// Unbind artwork group visibility management
			this.UnbindArworkGroup();

			// Not bound
			this.podiumSize = 0;
		}

		/// <summary>
		/// Places stay hidden in an animated show; the artwork animator's ShowPlayer events reveal
		/// them one by one.
		/// </summary>
		public void Show(bool instant = false) {
			// Make the container visible (but not its children)
			this.UITransform.VisibleSelf = true;

			// Show artwork group
			this.GetCurrentArtworkGroup()?.Show(instant);

			// If instant show, also show all the places
			if (instant) {
				this.ChangePlacesVisibility(this.podiumSize, true, instant);
			}
		}

		/// <summary>
		/// Requires Bind to have run, since placesByRank is read without a null check. An animated
		/// hide keeps the callback until the artwork group reports Hidden. A new call replaces any
		/// pending callback.
		/// </summary>
		public void Hide(Action onHideEnded, bool instant = false) {
			// If instant hide, hide all the places
			if (instant) {
				this.ChangePlacesVisibility(this.placesByRank.Length, false, true);

				// Notify delegate
				onHideEnded?.Invoke();
			} else if (this.GetCurrentArtworkGroup() == null) {
				// No artwork group to animate, so hide the container and places directly
				this.UITransform.VisibleSelf = false;
				this.ChangePlacesVisibility(this.placesByRank.Length, false, true);

				// Notify delegate
				onHideEnded?.Invoke();
			} else {
				// Store the delegate
				this.hideEnded = onHideEnded;
			}

			// Hide artwork group
			this.GetCurrentArtworkGroup()?.Hide(instant);
		}
		#endregion

		#region Private methods
		private void BindArtworkGroup() {
			// Get current artwork group
			UIShowable artworkGroup = this.GetCurrentArtworkGroup();

			// Bind artwork group events
			if (artworkGroup != null) {
				// One handler serves both animators; it tells show from hide by comparing the
				// sender with the show animator.
				artworkGroup.VisibilityChange += this.ArtworkGroup_VisibilityChange;

				// Bind artwork animator events
				if (artworkGroup.ShowAnimator != null) {
					artworkGroup.ShowAnimator.EventTrigger += this.ShowAnimations_EventTrigger;
				}

				if (artworkGroup.HideAnimator != null) {
					artworkGroup.HideAnimator.EventTrigger += this.ShowAnimations_EventTrigger;
				}
			}
		}

		private void UnbindArworkGroup() {
			// Get current artwork group
			UIShowable artworkGroup = this.GetCurrentArtworkGroup();

			// Unbind artwork group events
			if (artworkGroup != null) {
				artworkGroup.VisibilityChange -= this.ArtworkGroup_VisibilityChange;

				// Unbind artwork animator events
				if (artworkGroup.ShowAnimator != null) {
					artworkGroup.ShowAnimator.EventTrigger -= this.ShowAnimations_EventTrigger;
				}

				if (artworkGroup.HideAnimator != null) {
					artworkGroup.HideAnimator.EventTrigger -= this.ShowAnimations_EventTrigger;
				}
			}
		}

		private UIShowable GetCurrentArtworkGroup() {
			switch (this.podiumSize) {
				case 2:
					return this.artworkGroup2Players;
				case 3:
					return this.artworkGroup3Players;
				default:
					return null;
			}
		}

		private void ChangePlacesVisibility(int count, bool visible, bool instant = false) {
			// Change visibility of the first places
			for (int i = 0; i < count; i++) {
				this.placesByRank[i].UpdateVisibility(visible, instant);
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// ShowPlayer3 and ShowPlayer2 address a single place. ShowPlayer1 applies to every podium
		/// place, so any place not yet revealed still appears at the last event.
		/// </summary>
		private void ShowAnimations_EventTrigger(Cyrotor.UI.Animations.Scene.UIAnimatorComponent animator, StaticString eventName) {
			// Compute state
			string name = eventName.ToString();
			// Any event from the hide animator counts as a hide and hides the named place.
			bool isShow = animator == this.GetCurrentArtworkGroup()?.ShowAnimator;

			// Is expected event name?
			if (name == "ShowPlayer3") {
				this.placesByRank[2].UpdateVisibility(isShow, instant: false);

			} else if (name == "ShowPlayer2") {
				this.placesByRank[1].UpdateVisibility(isShow, instant: false);

			} else if (name == "ShowPlayer1") {
				this.ChangePlacesVisibility(this.podiumSize, isShow, instant: false);
			}
		}

		private void ArtworkGroup_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState) {
			// All three places are hidden here, not only podiumSize of them, so no place is left
			// visible once the group is gone.
			if (newState == UIAbstractShowable.VisibilityState.Hidden) {
				// Also make element no longer render itself
				this.UITransform.VisibleSelf = false;

				// Hide places
				this.ChangePlacesVisibility(this.placesByRank?.Length ?? 0, false, true);

				// Notify
				this.hideEnded?.Invoke();
				// Cleared after invoking so the callback fires at most once per Hide.
				this.hideEnded = null;
			}
		}
		#endregion
	}
}
