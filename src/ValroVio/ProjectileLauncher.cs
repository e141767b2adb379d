/*
 * When a player in ball-smash state enters its trigger, it instantiates the projectile at the
 * launcher's pose and aims it at target with the given lob via PhysicsHelper.AimAt.
 */
using UnityEngine;

namespace ValroVio {
    public class ProjectileLauncher : GameEnt {
        public Transform projectile;
        public Transform target;
        public float lob = 2.0f;

        protected override void OnTriggerEnter(Collider col) {
            base.OnTriggerEnter(col);
            Player player = col.GetComponent<Player>();
            if (player != null && player.IsBallSmash) {
                Transform projectileInstance = Instantiate(projectile, transform.position, transform.rotation) as Transform;
                PhysicsHelper.AimAt(projectileInstance, target.position, lob);
            }
        }
    }
}
