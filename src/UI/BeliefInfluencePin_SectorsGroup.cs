#if (UNITY_EDITOR || DEVELOPMENT_BUILD)
#define ODIN_INSPECTOR
#endif
#pragma warning disable
#define INCLUDE_ODIN
#define INCLUDE_CSHARP

using UnityEngine;
using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Extensions;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Texts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Transitions;
using Cyrotor.UI.Binders;
using Cyrotor.UI.Fluxs;
using Cyrotor.UI.Virtuals;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Lists;
using Cyrotor.UI.Tables;
using Cyrotor.UI.Tiles;
using Cyrotor.UI.Legacy;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
    public class BeliefInfluencePin_SectorsGroup : Cyrotor.UI.UIComponent
    {
        #region Constants
        private const float TwoPi = 2.0f * UnityEngine.Mathf.PI;
        #endregion

        #region Serialized Fields
        [UnityEngine.SerializeField]
        private Cyrotor.UI.UITransform sectorsGroup;

        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UISector sectorSample;

        [UnityEngine.SerializeField]
        [UnityEngine.Range(0.0f, 1.0f)]
        private float startPositionRatio;

        [UnityEngine.SerializeField]
        [UnityEngine.Range(0.0f, 1.0f)]
        private float minAngularThicknessRatio;
        #endregion

        #region Fields
        private Cyrotor.UI.Renderers.UISector[] allSectorsPerBelief;

        private Cyrotor.Mercury.UI.Helpers.Pool<Cyrotor.UI.Renderers.UISector> sectorsPool;

        [System.NonSerialized]
        public BeliefInfluencePin Client;
        #endregion

        #region Methods
        public void Refresh()
        {
            if (Client == null) return;

            int territoryIndex = Client.TerritoryIndex;
            int beliefCount = Client.BeliefSnapshotData.BeliefCount;

            Array.Resize(ref allSectorsPerBelief, beliefCount);

            // We use radians all the way through, because of UnityEngine's way of using them as well
            float currentPositionInRad = TwoPi * this.startPositionRatio;
            float minThicknessInRad = TwoPi * this.minAngularThicknessRatio;
            float leftoversThicknessInRad = 0.0f;

            for (int i = 0; i < beliefCount; i++)
            {
                Cyrotor.FixedPoint relativeBeliefInfluence = Client.BeliefSnapshotData.GetRelativeBeliefInfluence(i, territoryIndex);

                Cyrotor.UI.Renderers.UISector sector = allSectorsPerBelief[i];

                float          positionInRad  = currentPositionInRad;
                float thicknessInRad = TwoPi * (float)relativeBeliefInfluence;
                if (((UnityEngine.Mathf.Approximately(thicknessInRad, 0.0f) == true) || (thicknessInRad < minThicknessInRad)))
                {
                    if (sector != null)
                    {
                        sector.UITransform.VisibleSelf = false;
                        allSectorsPerBelief[i] = null;
                        sectorsPool.ReleaseItem(sector);
                    }

                    leftoversThicknessInRad += thicknessInRad;
                    continue;
                }

                if (sector == null)
                {
                    sector = sectorsPool.GetOrCreateItem();
                    allSectorsPerBelief[i] = sector;
                    sector.UITransform.VisibleSelf = true;
                }

                sector.Color = Client.GetSectorColor(i);

                SetSectorPosition(sector, ref positionInRad, thicknessInRad);

                currentPositionInRad = positionInRad + thicknessInRad;
            }

            this.HandleLeftovers(leftoversThicknessInRad);
        }

        public void Clear()
        {
            if (allSectorsPerBelief != null)
            {
                int count = allSectorsPerBelief.Length;
                for (int i = 0; i < count; i++)
                {
                    UISector sector = allSectorsPerBelief[i];
                    if (sector != null)
                    {
                        sector.UITransform.VisibleSelf = false;
                        sectorsPool.ReleaseItem(sector);
                    }
                }

                Array.Clear(allSectorsPerBelief, 0, count);
            }
        }
        #endregion

        #region UI Methods
        protected override void Load()
        {
            base.Load();

            this.sectorsPool.Load(this.sectorsGroup, this.sectorSample);
        }

        protected override void Unload()
        {
            this.sectorsPool.Unload();

            base.Unload();
        }

        private static void SetSectorPosition(UISector sector, ref float positionInRad, float thicknessInRad)
        {
            if (thicknessInRad > TwoPi)
            {
                Cyrotor.Diagnostics.LogError($"[HGQC-7451] Thickness is too big: {thicknessInRad} rad / {(thicknessInRad * UnityEngine.Mathf.Rad2Deg)} deg");
                thicknessInRad = UnityEngine.Mathf.Clamp(thicknessInRad, -TwoPi, TwoPi);
            }

            while (positionInRad > TwoPi)
            {
                positionInRad -= TwoPi;
            }

            sector.AngularPositionInRadians = positionInRad;
            sector.AngularThicknessInRadians = thicknessInRad;
        }

        /// <summary>
        /// Redistributes the angular space cut off due to the `MinThicknessInRad` threshold
        /// </summary>
        private void HandleLeftovers(float leftoversThicknessInRad)
        {
            if (leftoversThicknessInRad < float.Epsilon) return;

            float pieAngularSpaceLeft = TwoPi - leftoversThicknessInRad;

            float currentPositionInRad = TwoPi * this.startPositionRatio;
            int count = this.allSectorsPerBelief?.Length ?? 0;
            for (int i = 0; i < count; i++)
            {
                Cyrotor.UI.Renderers.UISector sector = this.allSectorsPerBelief[i];
                if (sector == null) continue;

                // we can recompute the sector position and final angular thickness in one go!
                float positionInRad = currentPositionInRad;
                float redistributedLeftoverAngularThickness = leftoversThicknessInRad * (sector.AngularThicknessInRadians / pieAngularSpaceLeft);
                float finalThicknessInRad = UnityEngine.Mathf.Clamp((sector.AngularThicknessInRadians + redistributedLeftoverAngularThickness), 0f, TwoPi);

                SetSectorPosition(sector, ref positionInRad, finalThicknessInRad);

                currentPositionInRad = positionInRad + finalThicknessInRad;
            }
        }
        #endregion
    }
}
