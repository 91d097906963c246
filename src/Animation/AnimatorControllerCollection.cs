/*
 * Provides the single collection asset holding every baked animator controller, loaded lazily by a
 * fixed asset GUID. Instance loads it through the framework asset database on first use and runs
 * Initialize on each controller, so parameter lookups on controllers reached through it are ready.
 * If loading fails it logs an error and returns null, and the next call tries again.
 */
namespace Cyrotor.Mercury.Animation
{
    using Cyrotor.Framework;
    using UnityEngine;

    [CreateAssetMenu(fileName = "AnimatorControllerCollectionAsset", menuName = "Mercury/Animation/AnimatorCollection", order = 2)]
    public class AnimatorControllerCollection : Sirenix.OdinInspector.SerializedScriptableObject
    {
        /// <summary>
        /// All animator controller use in game, sorted by unity prefab Id
        /// </summary>
        public AnimatorController[] AnimatorControllers;

        public AnimatorOverrideController[] OverrideControllers;

        /// <summary>
        /// Cached after the first successful load; Initialize runs only in that loading call, never
        /// again for the cached instance.
        /// </summary>
        private static AnimatorControllerCollection instance;

        public static AnimatorControllerCollection Instance()
        {
            if (instance == null)
            {
                instance = Framework.Asset.AssetDatabase.LoadAsset<AnimatorControllerCollection>(new Framework.Guid(AssetGUID));
                if (instance == null)
                {
                    Diagnostics.LogError(string.Format("Unable to load {0} with {1}", typeof(AnimatorControllerCollection), AssetGUID));
                }
                else
                {
                    for (int i = 0; i < instance.AnimatorControllers.Length; i++)
                    {
                        instance.AnimatorControllers[i].Initialize();
                    }
                }
            }
            return instance;
        }

        private static readonly string AssetGUID = "266cd96bded5e324984d22286120addc";
    }
}
