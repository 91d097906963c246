using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;

using UnityEngine;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// One podium place. Bind fills it for an empire and rank, and the show animator's events start
	/// its fame and portrait effects.
	/// </summary>
	public class EndGamePodiumPanel_Place : UIShowable {
		// Inspector
		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		[Header("Avatar")]

		[SerializeField]
		private AvatarPortraitPanel avatarPortraitPanel = null;

		[Header("Header")]

		[SerializeField]
		private UILabel fameValueLabel = null;

		[SerializeField]
		private UILabel playerNameLabel = null;

		[SerializeField]
		private UITransform placeLabelsGroup = null;

		[NonSerialized]
		private UILabel[] placeLabels = null;

		[SerializeField]
		private UIAbstractImage pictoBackground = null;

		[SerializeField]
		private UIImage[] picto = null;

		[SerializeField]
		private UITransform famePictoTransform = null;

		[Header("Fx")]

		[SerializeField, DatatableElementReference(typeof(UIFxDefinition))]
		private DatatableElementReference[] portraitFxReferences = null;

		[SerializeField]
		private UIFxRenderer famePictoFx = null;

		[SerializeField]
		private UITransform portraitFxTransform = null;

		[Header("Body")]

		[SerializeField]
		private UILabel bestEraTitleLabel = null;

		[SerializeField]
		private UILabel bestEraCultureLabel = null;

		[SerializeField]
		private UILabel bestEraFameLabel = null;

		// Members
		private int placeRank = -1;
		private UIFxContinuousData[] allPortraitsFxs = null;

		// Properties
		public int PlaceRank => this.placeRank;
		#region Keys
		// Fx
		private static readonly StaticString KeyPlayFameFx = new StaticString("PlayFameFx");
		private static readonly StaticString KeyPlayPortraitFx = new StaticString("PlayPortraitFx");
		#endregion

		/// <summary>
		/// placeNumber is expected to be 1 to 3. It indexes the portrait effects, and the rank
		/// style tag is empty for other values.
		/// </summary>
		public void Bind(int placeNumber, int empireIndex, EndGameSnapshot.Data endGameData, UIAbstractImage artworkUI) {
			this.placeRank = placeNumber;

			// Get Show animator
			if (this.ShowAnimator != null) {
				// Bind animation events
				this.ShowAnimator.EventTrigger += this.ShowAnimator_EventTrigger;
			}

			// Get fame score
			FixedPoint finalFame = endGameData.FinalFamePerEmpireIndex[empireIndex];

			// Get best era name
			int bestEraRecognized = GetBestEraIndex(ref endGameData.CivilizationInfoPerEmpireIndex[empireIndex], finalFame, out FixedPoint bestEraFame);
			// Culture is the faction of the best era; the same faction drives the portrait costume
			// and the artwork.
			StaticString bestEraFactionUnlocked = endGameData.CivilizationInfoPerEmpireIndex[empireIndex].EraSummariesByEraIndex[bestEraRecognized].FactionDefinitionName;

			// Check if we want to change the avatar
			if (this.avatarPortraitPanel.EmpireIndex != empireIndex) {
				// If we were bound, unbind
				if (this.avatarPortraitPanel.EmpireIndex >= 0) {
					// The avatar is rebound only when the empire changes. A negative EmpireIndex
					// is taken as "not bound yet".
					this.avatarPortraitPanel.Unbind();
				}

				// Bind our panels in order to refresh design
				this.avatarPortraitPanel.Bind(empireIndex);

				// Force default attitude (wait for bind since it's performed there)
				Presentation.Presentation.PresentationAvatarController.ForceDefaultAttitude(empireIndex);

				// Also apply portrait affinity
				if (Databases.GetDatabase<FactionDefinition>().TryGetValue(bestEraFactionUnlocked, out FactionDefinition factionDefinitionRecognized)) {
					// The costume override is applied only on the rebind path, after Bind and the
					// default attitude, so it is not reset by them.
					Presentation.Presentation.PresentationAvatarController.SetCostumeAffinityOverride(empireIndex, factionDefinitionRecognized.AvatarCostumeVisualAffinity.ElementName);
				}
			}

			// Set avatar name
			this.playerNameLabel.Text = Utils.GameUtils.GetMajorEmpireAvatarName(empireIndex);

			// Set slot rank
			string placeText = Utils.FormatUtils.FormatRank(placeNumber);
			{
				for (int i = 0, imax = this.placeLabels?.Length ?? 0; i < imax; i++) {
					this.placeLabels[i].Text = placeText;
				}
			}

			// Re-color background
			Utils.GameUtils.FillEmpireGradient(empireIndex, this.pictoBackground.Gradient);
			UITexture empireIcon = Utils.GameUtils.GetEmpireIcon(empireIndex);
			{
				for (int i = 0, imax = this.picto?.Length ?? 0; i < imax; i++) {
					this.picto[i].Texture = empireIcon;
					// The pictos are hidden when the empire has no icon rather than showing an
					// undefined texture.
					this.picto[i].enabled = empireIcon.IsDefined;
				}
			}

			// Bind era name for the best era
			StaticString bestEraName = Utils.GameUtils.Eras.GetEraDefinition(bestEraRecognized).Name;
			EraUIMapper bestEraMapper = Utils.DataUtils.GetUIMapper<EraUIMapper>(bestEraName);
			// With no era mapper the title still shows, with an empty era name.
			string eraFullName = (bestEraMapper != null) ? Utils.TextUtils.Localize(bestEraMapper.EraFullName) : string.Empty;

			this.bestEraTitleLabel.Text = Utils.TextUtils.Localize("%EndGamePodiumBestEraTitle", eraFullName);
			this.bestEraFameLabel.Text = Utils.FormatUtils.FormatAmount(bestEraFame);

			// Also bind culture name + artwork
			FactionUIMapper bestEraFactionMapper = Utils.DataUtils.GetUIMapper<FactionUIMapper>(bestEraFactionUnlocked);
			// With no faction mapper the artwork falls back to UITexture.None and the culture
			// label is blanked.
			artworkUI.Texture = bestEraFactionMapper?.GetImage(Helpers.DataUtils.ImageSize.FactionCard) ?? UITexture.None;
			this.bestEraCultureLabel.Text = bestEraFactionMapper?.Title ?? string.Empty;

			// Bing fame value
			this.fameValueLabel.Text = Utils.FormatUtils.FormatAmount(finalFame);

			// Also change the tags in priority gradient
			this.RefreshStyleTags(placeNumber);
		}

		public void Unbind() {
			// Unbind avatar panel
			this.avatarPortraitPanel.Unbind();

			// Unbind animation events
			if (this.ShowAnimator != null) {
				this.ShowAnimator.EventTrigger -= this.ShowAnimator_EventTrigger;
			}

			// Stop all Fx on each portrait
			for (int i = 0, imax = this.allPortraitsFxs?.Length ?? 0; i < imax; i++) {
				this.allPortraitsFxs[i].FxRenderer.StopUIFx();
			}

			// Invalidate
			this.placeRank = -1;
		}

		/// <summary>
		/// Hidden during an animated show; the PlayFameFx event makes it visible. An instant show
		/// skips that event, so it is shown here.
		/// </summary>
		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);

			// Force visible group in case of instant animation
			this.famePictoTransform.VisibleSelf = instant;
		}

		protected override void Load() {
			base.Load();

			// Get place label texts to update them all, gather only the ones under the dedicated transform
			this.placeLabels = this.placeLabelsGroup.GetComponentsInChildren<UILabel>();

			// Load things
			this.styleTagsListeners.Reload();

			// Get Fx components
			this.SetupPortraitsFxs();
		}

		protected override void Unload() {
			// Unload things
			this.allPortraitsFxs = null;
			this.styleTagsListeners.Unload();

			// Clear buffer
			this.placeLabels = null;

			base.Unload();
		}

		#region Private methods
		/// <summary>
		/// An era's fame is the score at the start of the next era minus its own start. The last
		/// era with a faction, or one followed by an era without one, uses the final fame. Example:
		/// starts 0, 40, 100 with final 130 give 40, 60 and 30, so index 1 wins.
		/// </summary>
		private static int GetBestEraIndex(ref CivilizationInfo civilizationInfo, FixedPoint finalFame, out FixedPoint bestEraFame) {
			int bestEraRecognized = 0;
			bestEraFame = FixedPoint.Zero;
			FixedPoint tempEraFame = FixedPoint.Zero;

			int eraCount = civilizationInfo.EraSummariesLength;
			for (int j = 0; j < eraCount; j++) {
				int nextIndex = j + 1;
				// An era without a faction is never chosen. If none has one, index 0 is returned
				// with zero fame.
				if (StaticString.IsNullOrEmpty(civilizationInfo.EraSummariesByEraIndex[j].FactionDefinitionName)) {
					continue; // Skip eras that don't have faction
				}

				if (nextIndex == eraCount || StaticString.IsNullOrEmpty(civilizationInfo.EraSummariesByEraIndex[nextIndex].FactionDefinitionName)) {
					tempEraFame = finalFame - civilizationInfo.EraSummariesByEraIndex[j].FameScoreAtBeginning;
				} else {
					tempEraFame = civilizationInfo.EraSummariesByEraIndex[j + 1].FameScoreAtBeginning - civilizationInfo.EraSummariesByEraIndex[j].FameScoreAtBeginning;
				}

				// Pick like that because an empire is liable to be invaded right away and still be good at its beginning
				if (tempEraFame >= bestEraFame) {
					bestEraFame = tempEraFame;
					bestEraRecognized = j;
				}
			}

			return bestEraRecognized;
		}

		private static StaticString GetTagIdentifierForRank(int rank) {
			switch (rank) {
				case 1:
					return StyleAdditionalTagsIdentifiers.Level1;
				case 2:
					return StyleAdditionalTagsIdentifiers.Level2;
				case 3:
					return StyleAdditionalTagsIdentifiers.Level3;
				default:
					return StaticString.Empty;
			}
		}

		private void RefreshStyleTags(int empireRank) {
			this.styleTagsListeners.ClearTags(false, false);
			StaticString rankIdentifier = GetTagIdentifierForRank(empireRank);
			this.styleTagsListeners.AddTag(rankIdentifier, false, false);
			this.styleTagsListeners.ApplyTags();
		}

		private void ShowAnimator_EventTrigger(UIAnimatorComponent animator, StaticString eventName) {
			// Is Fx reveal event?
			if (eventName == KeyPlayFameFx) {
				this.famePictoTransform.VisibleSelf = true;

				// Only if it's the best
				if (this.placeRank == 1) {
					// Start Fame Fx
					this.famePictoFx.StartUIFx();
				}
			} else if (eventName == KeyPlayPortraitFx) {
				// The effect used depends on the rank: place 1 uses the first portrait effect.
				// Rank must be 1 to 3.
				this.allPortraitsFxs[this.placeRank - 1].FxRenderer.StartUIFx();
			}
		}

		private void SetupPortraitsFxs() {
			// Get every portrait FX designated
			UIFxRenderer[] portraitsFxs = this.portraitFxTransform.GetComponentsInChildren<UIFxRenderer>();

			// Init the non-serializable array
			if ((this.allPortraitsFxs?.Length ?? 0) != 3) {
				// Always three slots. Slots with no matching renderer under portraitFxTransform
				// stay empty and would throw if that rank triggers PlayPortraitFx.
				Array.Resize(ref this.allPortraitsFxs, 3);
			}

			// Load them all
			for (int i = 0, imax = portraitsFxs?.Length ?? 0; i < imax; i++) {
				// Load FX renderer prefab if not done already
				UIFxRenderer portraitFxRenderer = portraitsFxs[i];
				portraitFxRenderer.LoadIfNecessary();

				// Initialize data reference
				ref DatatableElementReference fxReference = ref this.portraitFxReferences[i];
				if (StaticString.IsNullOrEmpty(fxReference.ElementName)) {
					fxReference.InitializeStaticStrings();
				}
				UIFxDefinition portraitFxDefinition = fxReference.GetDatatableElement<UIFxDefinition>();

				// Specify the serialized reference in the Inspector (also loads the definition)
				portraitFxRenderer.SetUIFxDefinitionReference(ref this.portraitFxReferences[i]);

				// Save it in the FX continuous
				this.allPortraitsFxs[i] = new UIFxContinuousData() {
					FxRenderer = portraitFxRenderer
				};
			}
		}
		#endregion
	}
}
