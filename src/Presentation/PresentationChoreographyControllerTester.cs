/*
 * On Awake, instantiates the assigned choreography controller prefab and stores it in the static
 * Presentation.PresentationChoreographyController field that other code reads.
 */
namespace Cyrotor.Mercury.Presentation
{
    using UnityEngine;

    public class PresentationChoreographyControllerTester : MonoBehaviour
    {
        [SerializeField]
        private PresentationChoreographyController prefab;

        protected virtual void Awake()
        {
            Presentation.PresentationChoreographyController = Instantiate<PresentationChoreographyController>(this.prefab);
        }
    }
}
