/*
 * Holds a star or gem reward: its amount, a distance and whether it has been earned.
 */
using UnityEngine;

namespace ValroVio {
    public class Reward : MonoBehaviour {

        public enum RewardType { Stars, Gems }

        public RewardType type;
        public int distance;
        public int amount;

        public bool earned = false;
    }
}
