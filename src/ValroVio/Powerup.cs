/*
 * A collectible that raises a powerup event with its type. The two Random values pick a concrete
 * type either at Awake or at the moment of collection.
 */
using UnityEngine;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class Powerup : Collection {
        public enum PowerupType {
            Shield,
            Magnet,
            Slow,
            Boots,
            Nuke,
            /// <summary>
            /// Count is an exclusive upper bound for Random.Range, so random picks fall only among
            /// Shield to Nuke.
            /// </summary>
            Count,
            RandomPregame,
            RandomRuntime
        }
		
        public PowerupType type = PowerupType.RandomRuntime;

        protected override void Awake() {
            base.Awake();
            // The pick is written back into type, so it is made once and stays fixed from then on.
            if (type == PowerupType.RandomPregame) {
                type = RandomPowerup();
            }
        }

		public override void Collect(bool useMultiplier) {
            // The type is resolved only when collected. Once set, later collects reuse the same
            // type.
            if (type == PowerupType.RandomRuntime) {
                type = RandomPowerup();
            }
			EventManager.TriggerPowerup(type);
			base.Collect(false);
		}

        private PowerupType RandomPowerup() {
            return (PowerupType)Random.Range((int)PowerupType.Shield, (int)PowerupType.Count);
        }
	}
}
