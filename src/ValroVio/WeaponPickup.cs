/*
 * A pickup that raises the weapon-pickup event and then runs the base collection with the
 * multiplier always off.
 */
using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
    public class WeaponPickup : Collection
    {
        public Weapon weaponPrefab;
		public string displayName;
        public float duration = 10.0f;

        public override void Collect (bool useMultiplier)
        {
            EventManager.TriggerWeaponPickup (this);
            base.Collect (false);
        }
    }
}
