/*
 * Hit-testing for a toggle that can be limited to a set of serialized hitbox transforms instead of
 * its own bounds.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
    public class MercuryToggle : UIToggle {

        [SerializeField]
        private UITransform[] hitboxes;

        public override bool Contains(Vector2 standardizedPosition) {
            int count = hitboxes?.Length ?? 0;
            if(count > 0) {
                for(int i = 0; i < count; ++i) {
                    var hitbox = hitboxes[i];
                    if (hitbox != null && hitbox.VisibleGlobally && hitbox.Contains(standardizedPosition))
                        return true;
                }
                // Once hitboxes are configured, missing all of them is final; the base bounds
                // count only when the array is null or empty.
                return false;
            }

            return base.Contains(standardizedPosition);
        }
    }
}
