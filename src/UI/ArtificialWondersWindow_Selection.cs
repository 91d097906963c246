/*
 * Shows the details of one selected artificial wonder. Bind fills the title, artwork and picto
 * from a UI mapper, or falls back to the raw definition name, then starts two asynchronous effect
 * evaluations through the effect mapper service. Both operations report to HandleAsyncOperations,
 * which waits until each one has finished, then builds the effects and placement text and clears
 * the operation fields. IsReadyForShowing returns false while either operation field is still set,
 * which ties showing the panel to that clearing. Unbind cancels any pending operations, and
 * OnEndHide resets every widget.
 */
using Cyrotor.Mercury.UI.Helpers;
#region

using System;
	using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.EffectMapper;
		using Cyrotor.Mercury.Interop;
	using Cyrotor.UI;
	using Cyrotor.UI.Renderers;
			using Cyrotor.UI.Windows;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ArtificialWondersWindow_Selection : UIPanel
	{

					#region Fields
#pragma warning disable 0649

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UILabel effectsTitle;

		[SerializeField]
		private UILabel effectsLabel;

		[SerializeField]
		private UILabel placementTitle;

		[SerializeField]
		private UILabel placementLabel;

#pragma warning restore 0649
		#endregion

		#region Properties

		/// <summary>
		/// Name of the bound definition; it is empty before the first Bind and after Unbind.
		/// </summary>
		public StaticString DefinitionName
		{
			get
			{
				return this.definitionName;
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// Rebinding while shown first unbinds, which cancels the previous operations. A late
		/// callback from one of them then matches neither field and is rejected in
		/// HandleAsyncOperations.
		/// </summary>
		public void Bind(ref ArtificialWonderInfo artificialWonderInfo)
		{
			if (this.Shown)
			{
				this.Unbind();
				this.Hide(true);
			}
			this.definitionName = artificialWonderInfo.Definition.Name;

			UIMapper mapper = Utils.DataUtils.GetUIMapper(artificialWonderInfo.Definition.Name);
			if (mapper != null)
			{
				this.title.Text = mapper.Title;
				this.artwork.Texture = mapper.GetImage(Helpers.DataUtils.ImageSize.ArtificialWonderCard);
				this.picto.Texture = mapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
				this.picto.Color = mapper.Color;
			}
			else
			{
				this.title.Text = artificialWonderInfo.Definition.Name.ToString();
				this.artwork.Texture = UITexture.None;
				this.picto.Texture = UITexture.None;
				this.picto.Color = Color.white;
			}
			// Each image is enabled only when its texture reference is defined, so the fallback
			// branch leaves both images hidden.
			this.artwork.enabled = this.artwork.TextureRef.IsDefined;
			this.picto.enabled = this.picto.TextureRef.IsDefined;

			IEffectMapperService effectMapperService = Services.GetService<IEffectMapperService>();
			// Both flags are reset before the new operations start, so HandleAsyncOperations waits
			// for this pair of results.
			this.simulationEventEffectsDone = false;
			this.effectsDone = false;
			// Simulation event effects are evaluated for the local empire's index, taken from the
			// current game snapshot.
			this.simulationEventEffectsAsyncOperation = effectMapperService.GetSimulationEventEffectsEvaluation(artificialWonderInfo.Definition.SimulationEventEffects, (int)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			this.simulationEventEffectsAsyncOperation.UponCompletion(this.AsyncOperations_UponCompletion);
			this.simulationEventEffectsAsyncOperation.UponException(this.AsyncOperations_UponException);

						this.effectsAsyncOperation = effectMapperService.GetConstructibleEffects(artificialWonderInfo.Definition);
			this.effectsAsyncOperation.UponCompletion(this.AsyncOperations_UponCompletion);
			this.effectsAsyncOperation.UponException(this.AsyncOperations_UponException);

			// Show is requested at once, but IsReadyForShowing returns false until
			// HandleAsyncOperations has cleared both operation fields.
			this.Show(false);
		}

		/// <summary>
		/// Cancels and drops any pending operations and clears the stored name. Calling it with
		/// nothing pending only hides the panel.
		/// </summary>
		public void Unbind()
		{
			this.Hide(false);

			if (this.simulationEventEffectsAsyncOperation != null)
			{
				this.simulationEventEffectsAsyncOperation.Cancel();
				this.simulationEventEffectsAsyncOperation = null;
			}

			if (this.effectsAsyncOperation != null)
			{
				this.effectsAsyncOperation.Cancel();
				this.effectsAsyncOperation = null;
			}

			this.definitionName = StaticString.Empty;
		}

		#endregion

					#region UIComponent Implementation

		/// <summary>
		/// Both fields are nulled only after a successful refresh. If either operation faulted,
		/// this stays false until Unbind clears them.
		/// </summary>
		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && this.simulationEventEffectsAsyncOperation == null && this.effectsAsyncOperation == null;
		}

		#endregion

		#region UIWindow Implementation

		/// <summary>
		/// Clears text and images once hiding ends, so a reused panel never shows the previous
		/// wonder. The effects and placement titles keep their visibility until the next refresh.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			this.title.Text                    = string.Empty;
			this.artwork.Texture               = UITexture.None;
			this.picto.Texture                 = UITexture.None;
			this.picto.Color                   = Color.white;
			this.artwork.enabled               = false;
			this.picto.enabled                 = false;
			this.effectsLabel.Text             = string.Empty;
			this.placementLabel.Text = string.Empty;
			base.OnEndHide(instant);
		}

		#endregion

		#region Callbacks

		 /// <summary>
		 /// Looks up the definition and its district evaluation by the stored name. The evaluation
		 /// is null when the database lookup returns null.
		 /// </summary>
		 private void RefreshEffects()
		{
			ArtificialWonderDefinition definition = GameUtils.GetConstructibleDefinition<ArtificialWonderDefinition>(this.definitionName);
			DistrictEvaluation districtEvaluation = Databases.GetDatabase<DistrictEvaluation>(false)?.GetValue(this.definitionName);

			this.RefreshEffects(definition, districtEvaluation);
			this.RefreshPlacement(definition, districtEvaluation);
		}

		/// <summary>
		/// Writes into the shared GameUtils.StringBuilder in this order: effects from both
		/// operations, then cost modifiers from both, then any cached special-effects text on a new
		/// line. Both operation fields must be non-null here, which HandleAsyncOperations ensures
		/// before calling.
		/// </summary>
		private void RefreshEffects(ArtificialWonderDefinition definition, DistrictEvaluation districtEvaluation)
		{
			GameUtils.StringBuilder.Clear();

			this.effectsAsyncOperation.EffectEvaluation.BuildEffectsString(GameUtils.StringBuilder);
			                this.simulationEventEffectsAsyncOperation.EffectEvaluation.BuildEffectsString(GameUtils.StringBuilder);

			                this.effectsAsyncOperation.LocalizedCostModifierLineCollection.BuildCostModifiersString(GameUtils.StringBuilder);
			this.simulationEventEffectsAsyncOperation.LocalizedCostModifierLineCollection.BuildCostModifiersString(GameUtils.StringBuilder);

			if (districtEvaluation is not null && !string.IsNullOrEmpty(districtEvaluation.SpecialEffectsTranslationCache))
			{
								var newLine = "\n";
				GameUtils.StringBuilder.AppendInNewLine(districtEvaluation.SpecialEffectsTranslationCache, newLine);
			}

			// When nothing was appended, the effects title and label are hidden together and the
			// label keeps its old text.
			bool displayEffects = GameUtils.StringBuilder.Length > 0;
			this.effectsTitle.UITransform.VisibleSelf = displayEffects;
			this.effectsLabel.UITransform.VisibleSelf = displayEffects;

			if (displayEffects)
			{
				this.effectsLabel.Text = GameUtils.StringBuilder.ToString();
			}
		}

		/// <summary>
		/// The placement title and label show only when the district evaluation exists and has
		/// non-empty placement text.
		/// </summary>
		private void RefreshPlacement(ArtificialWonderDefinition definition, DistrictEvaluation districtEvaluation)
		{
			bool displayPlacement = districtEvaluation is not null && !string.IsNullOrEmpty(districtEvaluation.PlacementTranslationCache);
			this.placementTitle.UITransform.VisibleSelf = displayPlacement;
			this.placementLabel.UITransform.VisibleSelf = displayPlacement;

			if (displayPlacement)
			{
				this.placementLabel.Text = districtEvaluation.PlacementTranslationCache;
			}
		}

		private void AsyncOperations_UponCompletion(RequestAsyncOperation asyncOperation)
		{
			this.HandleAsyncOperations(asyncOperation);
		}

		/// <summary>
		/// A failure is logged and then counted like a completion, so the pair can still finish.
		/// </summary>
		private void AsyncOperations_UponException(RequestAsyncOperation asyncOperation, Exception exception)
		{
			Diagnostics.LogException(exception);
			this.HandleAsyncOperations(asyncOperation);
		}

		/// <summary>
		/// Records which of the two current operations finished, and refreshes once both have.
		/// Example: the effects operation completes first, sets effectsDone and returns; when the
		/// simulation-event operation completes, both flags are true and the refresh runs. If
		/// either operation ended Faulted, nothing is refreshed and neither field is cleared.
		/// </summary>
		private void HandleAsyncOperations(RequestAsyncOperation asyncOperation)
		{
			// An operation that matches neither field belongs to an earlier, cancelled bind, so it
			// is only dismissed.
			if (this.simulationEventEffectsAsyncOperation != asyncOperation && this.effectsAsyncOperation != asyncOperation)
			{
				Diagnostics.LogWarning("Receiving a previous AsyncOperation?");
				asyncOperation.Dismiss();
				return;
			}

			if (asyncOperation == this.simulationEventEffectsAsyncOperation)
			{
				this.simulationEventEffectsDone = true;
			}
			else
			{
				this.effectsDone = true;
			}

			if (!this.simulationEventEffectsDone || !this.effectsDone)
			{
				return;
			}

			if (this.simulationEventEffectsAsyncOperation.Status != AsyncStatus.Faulted && this.effectsAsyncOperation.Status != AsyncStatus.Faulted)
			{
				// The text is built before the operations are dismissed because RefreshEffects
				// reads their results.
				this.RefreshEffects();
				this.simulationEventEffectsAsyncOperation.Dismiss();
				this.simulationEventEffectsAsyncOperation = null;
				this.effectsAsyncOperation.Dismiss();
				this.effectsAsyncOperation = null;
			}
		}

		#endregion

		#region Private Variables

		private StaticString definitionName = StaticString.Empty;
				private ConstructibleEffectAsyncOperation effectsAsyncOperation;
private SimulationEventEffectsAsyncOperation simulationEventEffectsAsyncOperation;
		/// <summary>
		/// Set in HandleAsyncOperations and reset in Bind; the refresh runs only when both flags
		/// are true.
		/// </summary>
		private bool effectsDone;
		private bool simulationEventEffectsDone;
		#endregion

	}

}
