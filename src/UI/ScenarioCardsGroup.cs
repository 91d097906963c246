/*
 * Fills one group row with scenario cards taken from a shared pool and returns them to it on
 * Unbind. The pool chosen in Bind is kept, so Unbind releases each card to the pool it came from.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animators;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ScenarioCardsGroup : UIComponent
    {
        [SerializeField]
        private UITransform scenarioCardsTable;
        private readonly List<ScenarioCard> scenarioCards = new();
        private Pool<ScenarioCard> scenarioCardsPool;

        public void Bind(ScenariosGroupUIMapper scenariosGroupUIMapper, Pool<ScenarioCard> bigScenarioCardsPool, Pool<ScenarioCard> smallScenarioCardsPool)
        {
            int scenarioCount = scenariosGroupUIMapper.ValidScenarios.Count;
            // More than one scenario uses small cards, and one or none uses big ones. For example,
            // 3 scenarios give 3 small cards, while 1 gives a single big card.
            this.scenarioCardsPool = (scenarioCount > 1) ? smallScenarioCardsPool : bigScenarioCardsPool;

            for (int iScenario = 0; iScenario < scenarioCount; iScenario++)
            {
                ScenarioCard scenarioCard = this.scenarioCardsPool.GetOrCreateItem();
                scenarioCard.transform.parent = scenarioCardsTable.transform;

                scenarioCard.Bind(scenariosGroupUIMapper.ValidScenarios[iScenario]);
                this.scenarioCards.Add(scenarioCard);
            }
        }

        public void Unbind()
        {
            int scenarioCardsCount = this.scenarioCards.Count;
            for (int iScenarioCard = 0; iScenarioCard < scenarioCardsCount; iScenarioCard++)
            {
                this.scenarioCards[iScenarioCard].Unbind();
                this.scenarioCardsPool.ReleaseItem(this.scenarioCards[iScenarioCard]);
            }
            this.scenarioCards.Clear();

            // Cleared so that a later Bind picks a pool again from its own scenario count.
            this.scenarioCardsPool = default;
        }
    }
}
