/*
 * On Awake, caches the sibling PresentationEntity and moves this object onto the
 * "PresentationCursorTarget" layer, looking the layer index up once and sharing it across
 * instances.
 */
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(PresentationEntity))]
    public class PresentationCursorTarget : Cyrotor.Framework.Behaviour
    {
        private static int layer;
        public PresentationEntity PresentationEntity { get; private set; }

        protected override void Awake()
        {
            PresentationEntity = this.GetComponent<PresentationEntity>();
            if (layer == 0)
            {
                layer = LayerMask.NameToLayer("PresentationCursorTarget");
            }
            gameObject.layer = layer;

            base.Awake();
        }
    }
}
