/*
 * Pairs parallel arrays: amount[i] of item itemId[i]. ItemCount counts only the amount entries.
 */
using UnityEngine;

namespace ValroVio {
    public class StoreBundle {

        public int ItemCount { get { return amount.Length; } }

        public int[] amount;
        public string[] itemId;

        public StoreBundle(int[] amount, string[] itemId) {
            this.amount = amount;
            this.itemId = itemId;
        }
    }
}
