/*
 * When collected, raises the pogo stick activation event with this pickup, then finishes the base
 * collect with the multiplier off.
 */
using UnityEngine;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class PogoStickPickup : AbilityPickup {
        public float duration = 10.0f;

        public override void Collect(bool useMultiplier) {
            EventManager.TriggerActivatedPogoStick(this);
            base.Collect(false);
        }
    }
}
