/*
 * Testing aid: whenever the inspector value changes, OnValidate pushes the chosen pollution level
 * (0 to 2) to the global light and to the pollution post-process volumes. Each target is checked
 * separately, so a missing one only logs a warning and the other is still updated.
 */
using UnityEngine;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.PostProcess;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationPollutionTester : MonoBehaviour
    {
        [SerializeField]
        [Range(0, 2)]
        private int pollutionLevel;

        private void OnValidate()
        {
            MercuryLight merLight = MercuryLight.Instance;
            PollutionPostProcessVolumes pollutionVolume = PollutionPostProcessVolumes.Instance;

            if (merLight != null)
            {
                merLight.GlobalPollutionLevel = pollutionLevel;
            }
            else
            {
                Diagnostics.LogWarning($"{typeof(MercuryLight)} not loaded");
            }

            if (pollutionVolume != null)
            {
                pollutionVolume.GlobalPollutionLevel = pollutionLevel;
            }
            else
            {
                Diagnostics.LogWarning($"{typeof(PollutionPostProcessVolumes)} not loaded");
            }
        }
    }
}
