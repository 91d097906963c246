/*
 * Gives each pawn a stream of animation variation values per variation type without quick repeats.
 * Every type owns a pool that is filled with evenly spaced or whole-number values and then
 * shuffled with the unit's random source. GetValue hands the values out in order and refills and
 * reshuffles the pool when it runs out. A pool is built once in the constructor and afterwards
 * refilled in place.
 */
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnAnimationVariationManager
    {
        // Static data
        private static readonly Array VariationTypes = Enum.GetValues(typeof(PawnAnimationVariationType));

        // User data
        private PresentationUnit unit;
        /// <summary>
        /// One pool per enum value, indexed by the enum's integer value. The constructor's cast of
        /// i to the enum relies on the values running from zero without gaps.
        /// </summary>
        private float[][] variationPools;
        private int[] variationPoolsIndex;
        /// <summary>
        /// Eleven steps give continuous values k/11 for k = 0..10, so a 0–1 range yields 0, 0.0909
        /// … 0.909 and never reaches 1.
        /// </summary>
        private int continuousRangePrecision = 11;

        public PawnAnimationVariationManager(PresentationUnit unit)
		{
            this.unit = unit;

            int variationCount = VariationTypes.Length;
            this.variationPools = new float[variationCount][];
            this.variationPoolsIndex = new int[variationCount];
            for (int i = 0; i < variationCount; i++) {
                this.FillPool((PawnAnimationVariationType)i, ref this.variationPools[i]);
                this.variationPoolsIndex[i] = 0;
            }
        }

        /// <summary>
        /// Returns the current pool entry and advances the index. The pool is refilled in place
        /// because the array is not null, so the stored pool is updated through the local. If the
        /// reshuffle puts the value just returned first, it is swapped with the last entry so that
        /// the same value does not come out twice in a row across the refill.
        /// </summary>
        public float GetValue(PawnAnimationVariationType type)
        {
            int typeInt = (int)type;
            float[] pool = this.variationPools[typeInt];
            int poolIndex = this.variationPoolsIndex[typeInt];

            float lastValue = pool[poolIndex];

            poolIndex++;
            if (poolIndex == pool.Length)
            {
                this.FillPool(type, ref pool);
                poolIndex = 0;

                if (pool[0] == lastValue)
                {
                    pool[0] = pool[pool.Length - 1];
                    pool[pool.Length - 1] = lastValue;
                }
            }

            this.variationPoolsIndex[typeInt] = poolIndex;
            return lastValue;
        }

        private void FillPool(PawnAnimationVariationType type, ref float[] pool)
        {
            switch (type)
            {
                case PawnAnimationVariationType.Idle:
                case PawnAnimationVariationType.Movement:
                    this.CreateContinousPool(0, 1, ref pool);
                    break;
                case PawnAnimationVariationType.RLUDS:
                    // The range comes from the choreography controller when one is installed and
                    // is 0–4 otherwise.
                    Vector2Int range = Presentation.PresentationChoreographyController != null ? Presentation.PresentationChoreographyController.ChoiceRandomRange : new Vector2Int(0, 4);
                    this.CreateDiscretePool(range.x, range.y, ref pool);
                    break;
                case PawnAnimationVariationType.Charge:
                    this.CreateDiscretePool(0, 2, ref pool);
                    break;
                case PawnAnimationVariationType.IdleAlt:
                    this.CreateDiscretePool(0, 7, ref pool);
                    break;
                case PawnAnimationVariationType.Death:
                    this.CreateDiscretePool(0, 4, ref pool);
                    break;
                default:
                    Diagnostics.LogError("Unknown PawnAnimationVariationType: " + type.ToString());
                    pool = null;
                    break;
            }
        }

        /// <summary>
        /// The range is inclusive: (0, 4) fills 0, 1, 2, 3, 4, which is five values. An array is
        /// allocated only when the pool is null. A refill reuses the existing array and writes its
        /// first max − min + 1 slots.
        /// </summary>
        private float[] CreateDiscretePool(int min, int max, ref float[] pool)
        {
            int length = max - min;

            // Fill pool
            if (pool == null)
            {
                pool = new float[length + 1];
            }
            
            for (int i = 0; i <= length; ++i)
            {
                pool[i] = (float)(i + min);
            }

            // Shuffle pool
            pool.Shuffle<float>(this.unit.Random);
            return pool;
        }

        private float[] CreateContinousPool(float min, float max, ref float[] pool)
        {
            // Fill pool
            if (pool == null)
            {
                pool = new float[this.continuousRangePrecision];
            }

            float range = max - min;
            float f = (float)this.continuousRangePrecision;
            for (int i = 0; i < this.continuousRangePrecision; ++i)
            {
                float value = ((float)i / f) * range + min;
                pool[i] = value;
            }

            // Shuffle pool
            pool.Shuffle<float>(this.unit.Random);
            return pool;
        }
    }
}
