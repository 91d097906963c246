/*
 * Short-keyed datatable entry for a trophy, holding an array of unlocks, a downloadable-content
 * prerequisite and a reference to an achievement definition. Initialize does the base setup,
 * prepares the achievement reference's static strings, then calls Initialize on every unlock so
 * each subclass can set up its own runtime values.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Framework.Achievements;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyDefinition : DatatableElementWithShortKey
    {
        [SerializeField]
        public TrophyUnlock[] Unlocks;

        public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;

        [SerializeField]
        [DatatableElementReference(typeof(AchievementDefinition))]
        public Cyrotor.Framework.DatatableElementReference AchievementReference;

        public override void Initialize()
        {
            base.Initialize();

            AchievementReference.InitializeStaticStrings();

            // A null array skips the loop, and an empty one does nothing.
            if (Unlocks != null)
            {
                for (int i = 0; i < Unlocks.Length; ++i)
                {
                    Unlocks[i].Initialize();
                }
            }
        }
    }
}
