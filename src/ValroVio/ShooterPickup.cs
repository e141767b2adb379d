/*
 * When collected, raises the shooter activation event with this pickup, then finishes the base
 * collect with the multiplier off.
 */
using UnityEngine;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class ShooterPickup : AbilityPickup {
        public float duration = 10f;

        public override void Collect(bool useMultiplier) {
            EventManager.TriggerActivatedShooter(this);
            base.Collect(false);
        }
    }
}
