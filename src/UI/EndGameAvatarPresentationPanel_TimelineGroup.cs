/*
 * Lays out one timeline card per era from startingEraIndex to endingEraIndex. Bind sizes the card
 * set and sets visibility, RefreshEmpire rebinds each visible card to its era summary and unbinds
 * the surplus, and RefreshEra updates the reached state of visible cards. Bind must run before the
 * other two.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.UI
{
    public class EndGameAvatarPresentationPanel_TimelineGroup : UIComponent
    {
        [SerializeField]
        UITransform timelineCardsContainer;
        [SerializeField]
        EndGameAvatarPresentationPanel_TimelineCard timelineCardSample;

        private int startingEraIndex = -1;
        private int eraCount = -1;
        private EndGameAvatarPresentationPanel_TimelineCard[] allTimelineCards;

        /// <summary>
        /// The era range is inclusive, so eras 2 to 5 give eraCount 4. Cards are cloned from the
        /// sample only when the array is missing or too short, so a shorter range reuses existing
        /// cards.
        /// </summary>
        public void Bind(int startingEraIndex, int endingEraIndex)
        {
            this.startingEraIndex = startingEraIndex;
            this.eraCount = endingEraIndex - startingEraIndex + 1;

            bool hasReservedNeededChildren = this.allTimelineCards != null && this.eraCount <= this.allTimelineCards.Length;
            if (this.allTimelineCards == null || !hasReservedNeededChildren)
            {
                this.timelineCardsContainer.ReserveChildren(
                    reserveAmount: this.eraCount,
                    originalTransform: this.timelineCardSample.transform,
                    prefix: "Item"
                    );

                this.allTimelineCards = this.timelineCardsContainer.GetComponentsInChildren<EndGameAvatarPresentationPanel_TimelineCard>();
            }

            for (int i = 0, iLength = this.allTimelineCards.Length; i < iLength; i++)
            {
                // Only cards within eraCount stay visible; RefreshEmpire unbinds the rest.
                this.allTimelineCards[i].UITransform.VisibleSelf = i < this.eraCount;
            }
        }

        /// <summary>
        /// Unbinds only the cards used by the last Bind, then marks the group unbound with -1.
        /// </summary>
        public void Unbind()
        {
            for (int eraIndex = 0; eraIndex < this.eraCount; ++eraIndex)
            {
                this.allTimelineCards[eraIndex].Unbind();
            }

            this.startingEraIndex = -1;
            this.eraCount = -1;
        }

        /// <summary>
        /// Card historyIndex shows era startingEraIndex + historyIndex, so EraSummariesByEraIndex
        /// must cover the whole bound range. Only card 0 is flagged as the first card.
        /// </summary>
        public void RefreshEmpire(ref CivilizationInfo civilizationInfo)
        {
            int amount = this.allTimelineCards?.Length ?? 0;
            for (int historyIndex = 0; historyIndex < amount; ++historyIndex)
            {
                EndGameAvatarPresentationPanel_TimelineCard timelineCard = this.allTimelineCards[historyIndex];

                if (historyIndex < this.eraCount)
                {
                    if (historyIndex == 0)
                    {
                        timelineCard.Rebind(isFirstCard: true, this.startingEraIndex + historyIndex, ref civilizationInfo.EraSummariesByEraIndex[this.startingEraIndex + historyIndex]);
                    }
                    else
                    {
                        timelineCard.Rebind(isFirstCard: false, this.startingEraIndex + historyIndex, ref civilizationInfo.EraSummariesByEraIndex[this.startingEraIndex + historyIndex]);
                    }
                }
                else
                {
                    timelineCard.Unbind();
                }
            }
        }

        /// <summary>
        /// Refreshes only the bound cards, with an animated rather than instant style change.
        /// </summary>
        public void RefreshEra(int currentEra)
        {
            for (int historyIndex = 0; historyIndex < this.eraCount; ++historyIndex)
            {
                this.allTimelineCards[historyIndex].Refresh(currentEra, instant: false);
            }
        }

        /// <summary>
        /// Dropping the array makes the next Bind fetch the cards again.
        /// </summary>
        protected override void Unload()
        {
            this.allTimelineCards = null;
            base.Unload();
        }
    }
}
