/*
 * Drives the panel that opens on a religion influence pin for the territory selected by the
 * religion cursor. AttachTo first detaches and hides the panel, then moves it under the new pin
 * and shows it. A finished hide clears the influence and faith production groups. Each Refresh
 * reads the territory index from the religion cursor snapshot and looks up that territory's game
 * and belief data. It then fills the local followers block, the influencer and conversion block
 * and both sub-groups, and recomputes the height. Closing resets the cursor's selected territory
 * to -1.
 */
using Cyrotor.Graphics.Windows;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class ReligionInfluencePin_Panel : BeliefInfluencePin_Panel {
		#region Fields
		/// <summary>
		/// Set only at runtime: AttachTo assigns it and DetachIfNecessary clears it.
		/// </summary>
		[System.NonSerialized]
		public ReligionInfluencePin AttachedPin;
		[SerializeField]
		private UITransform localFollowersGroup = null;
		[SerializeField]
		private UIImage holySitePicto = null;
		[SerializeField]
		private UILabel followersCount = null;
		[SerializeField]
		private UITooltip followersCountTooltip = null;
		[SerializeField]
		private UILabel currentInfluencerLabel = null;
		[SerializeField]
		private UITransform conversionGroup = null;
		[SerializeField]
		private UILabel conversionDescription = null;
		[SerializeField]
		private LinearGauge conversionGauge = null;
		[SerializeField]
		private UITooltip influencersGroupTooltip = null;
		[SerializeField]
		private ReligionInfluencePin_FaithProductionGroup faithProductionGroup = null;
		[SerializeField]
		private ReligionInfluencePin_InfluenceGroup influenceGroup = null;
		#endregion
		#region Methods
		public void AttachTo(ReligionInfluencePin religionInfluencePin, bool instant) {
			// Detaching instantly first drops the previous pin reference and hides the panel
			// before it is moved under the new pin's transform.
			DetachIfNecessary(true);
			AttachedPin = religionInfluencePin;
			transform.SetParent(religionInfluencePin.transform);
			Show(instant);
		}

		public void DetachIfNecessary(bool instant) {
			Hide(instant);
			AttachedPin = null;
		}

		protected override void OnEndHide(bool instant) {
			base.OnEndHide(instant);
			// The groups are cleared only once the hide completes, so their content stays visible
			// during a non-instant hide.
			influenceGroup.Clear();
			faithProductionGroup.Clear();
		}

		protected override void Refresh() {
			base.Refresh();


			// Both ref lookups below use this one index, so the game territory entry and the
			// cursor's belief entry describe the same territory.
			var territoryIndex = Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
			ref var territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
			ref var beliefInfo = ref Snapshots.ReligionCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[territoryIndex];

			RefreshLocalReligionInfo(ref territoryInfo);
			RefreshCurrentBeliefInfo(ref beliefInfo);
			influenceGroup.Refresh(territoryIndex);
			faithProductionGroup.Refresh(territoryIndex);

			// Height is recomputed last, after every block has set its visibility and text.
			RefreshHeight();
		}

		/// <summary>
		/// The current cursor is cast to ReligionCursor, and setting its selection to -1 clears the
		/// selected territory.
		/// </summary>
		protected override void OnClose() {
			((ReligionCursor)Presentation.Presentation.PresentationCursorController.CurrentCursor).SetSelectedTerritoryIndex(-1);
		}

		private void RefreshLocalReligionInfo(ref TerritoryInfo territoryInfo) {
			int localReligionIndex = Utils.GameUtils.GetCurrentEmpireInfo().ReligionIndex;
			// The followers block shows only when the local empire has a religion and the
			// territory holds a settlement. Otherwise it is hidden and nothing else is computed.
			var visible = localReligionIndex >= 0 && territoryInfo.SettlementIndex >= 0;
			localFollowersGroup.VisibleSelf = visible;
			if (visible) {
				holySitePicto.Texture = Utils.GameUtils.Religion.FindPicto(localReligionIndex);
				holySitePicto.Color = Utils.GameUtils.Religion.FindColor(localReligionIndex, EmpireColor.Identity | EmpireColor.Shade);

				ref var settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[territoryInfo.SettlementIndex];
				int totalPopulation = settlementInfo.TotalPopulation;
				int followerCount = 0;
				int influencedTerritoryCount = 0;
				int dioceseIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForDiocese(localReligionIndex, territoryInfo.SettlementGUID);
				// With no diocese for this religion and settlement, the follower and
				// influenced-territory counts stay 0, so the label reads 0 over the total
				// population.
				if (dioceseIndex >= 0) {
					ref var dioceseinfo = ref Snapshots.GameSnapshot.PresentationData.DioceseInfo.Data[dioceseIndex];
					followerCount = dioceseinfo.FollowerCount;
					influencedTerritoryCount = dioceseinfo.InfluencedTerritoryCount;
				}
				var followerCountText = Utils.TextUtils.ColorizeText(followerCount.ToString(), Color.white);
				var totalPopulationText = totalPopulation.ToString();
				// Only the follower count is coloured white. For example, 120 followers in a
				// population of 400 gives a ratio of a coloured "120" over "400".
				followersCount.Text = Utils.FormatUtils.FormatRatio(followerCountText, totalPopulationText);

				// The parameter array comes from a table indexed by length, and exactly eight
				// entries are filled. The %Territory and %Follower entries carry their counts as
				// FloatValue next to the key.
				var parameters = Utils.TextUtils.LocalizationParametersByLength[8];
				int parameterCount = 0;
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter {StringValue = settlementInfo.EntityName.ToString()};				
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = influencedTerritoryCount.ToString() };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = settlementInfo.TerritoryCount.ToString() };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = "%Territory", FloatValue = influencedTerritoryCount };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = Utils.GameUtils.Religion.LocalizeReligionName(localReligionIndex, EmpireColor.Identity | EmpireColor.Shade) };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = followerCount.ToString() };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = totalPopulationText };
				parameters[parameterCount++] = new Framework.Localization.LocalizedStringParameter { StringValue = "%Follower", FloatValue = followerCount };
				Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
				followersCountTooltip.Message = Utils.TextUtils.Localize("%ReligionInfluencePinPanelFollowersDescription", parameters);
			}
		}

		private void RefreshCurrentBeliefInfo(ref TerritoryBeliefInfo beliefInfo) {
			// A negative influencer index means no religion holds the territory. The label then
			// shows the none key in white.
			int currentBeliefIndex = beliefInfo.InfluencerBeliefIndex;
			bool validBelief = currentBeliefIndex >= 0;
			currentInfluencerLabel.Text = validBelief ? Interop.Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[currentBeliefIndex].Name.ToString() : "%ReligionInfluencePinPanelTerritoryInfluencerNoneTitle";
			currentInfluencerLabel.Color = validBelief ? Utils.GameUtils.Religion.FindColor(currentBeliefIndex, EmpireColor.Identity | EmpireColor.Shade) : Color.white;

			bool contestantVisible = beliefInfo.ContestantBeliefIndex >= 0;
			conversionGroup.VisibleSelf = contestantVisible;
			if (contestantVisible) {
				string contestantTitle = Utils.GameUtils.Religion.LocalizeReligionName(beliefInfo.ContestantBeliefIndex, EmpireColor.Identity | EmpireColor.Shade);
				conversionDescription.Text = Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryConversionDetail", contestantTitle, (float)beliefInfo.NumberOfTurnBeforeConversion);
				// The gauge fills as turns pass. With 5 turns needed and 2 remaining it shows 1 -
				// 2/5 = 0.6. A total of zero shows it full instead of dividing by zero.
				conversionGauge.MainValue = beliefInfo.NumberOfTurnForConversion != 0 ? (1f - ((float)beliefInfo.NumberOfTurnBeforeConversion / beliefInfo.NumberOfTurnForConversion)) : 1f;
			}
			
			// The builder is shared through GameUtils, so it is cleared before use. Its content
			// becomes the tooltip message at the end.
			var descriptionBuilder = Utils.GameUtils.StringBuilder;
			descriptionBuilder.Clear();
			if (validBelief) {
				int localReligionIndex = Interop.Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
				string currentInfluencerTitle = Utils.GameUtils.Religion.LocalizeReligionName(currentBeliefIndex, EmpireColor.Identity);
				descriptionBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerAnyInfluencerDescription", false));
				descriptionBuilder.AppendLine();
				// Picks the "is me" or "is them" text by comparing the influencer with the local
				// religion index from the religion snapshot.
				string influencerDescriptionLocalizationKey = currentBeliefIndex == localReligionIndex ? "%ReligionInfluencePinPanelTerritoryInfluencerInfluencerIsMeDescription" : "%ReligionInfluencePinPanelTerritoryInfluencerInfluencerIsThemDescription";
				descriptionBuilder.AppendLine(Utils.TextUtils.Localize(influencerDescriptionLocalizationKey, currentInfluencerTitle, false));
				descriptionBuilder.AppendLine();

				// The extra hold value needed to convert a territory is passed into either
				// conversion text below.
				FixedPoint amountOfExtraHoldValueToConvertTerritory = Interop.Snapshots.ReligionCursorSnapshot.PresentationData.BeliefTypeDefinition.AmountOfExtraHoldValueToConvertTerritory;
				if (contestantVisible) {
					string contestantTitle = Utils.GameUtils.Religion.LocalizeReligionName(beliefInfo.ContestantBeliefIndex, EmpireColor.Identity | EmpireColor.Shade);
					descriptionBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerConvertionInProgressDescription", currentInfluencerTitle, contestantTitle, amountOfExtraHoldValueToConvertTerritory));
				} else {
					descriptionBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerNoConvertionDescription", amountOfExtraHoldValueToConvertTerritory));
				}
			} else {
				descriptionBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerNoInfluencerDescription", false));
				descriptionBuilder.AppendLine();
				// With no current influencer, a contestant still gets a conversion-in-progress
				// line that names no influencer.
				if (contestantVisible) {
					string contestantTitle = Utils.GameUtils.Religion.LocalizeReligionName(beliefInfo.ContestantBeliefIndex, EmpireColor.Identity | EmpireColor.Shade);
					descriptionBuilder.AppendLine(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerConvertionInProgressNoInfluencerDescription", contestantTitle, false));
				}
			}
			// The instructions text ends every message and has no trailing newline.
			descriptionBuilder.Append(Utils.TextUtils.Localize("%ReligionInfluencePinPanelTerritoryInfluencerInstructionsDescription", false));
			influencersGroupTooltip.Message = descriptionBuilder.ToString();
		}
		#endregion
	}
}
