using UnityEngine;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class ShooterPickup : AbilityPickup {
        public override void Collect(bool useMultiplier) {
            EventManager.TriggerActivatedShooter(this);
            base.Collect(false);
        }
    }
}
