/*
 * Collects the AccessoryBundle components below this object when it wakes, looks them up by
 * position or id, and marks them equipped. Equipping a bundle raises a static event that listeners
 * use to swap models. The Triggers raise the equip, purchase and preview events. The static
 * Singleton is assigned from outside, so code that reaches the manager through it sees null until
 * something sets it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio {
	public class AccessoriesManager : MonoBehaviour {
		public delegate void AccessoryBundlePreviewed(string id);
		public static event AccessoryBundlePreviewed OnAccessoryBundlePreviewed;
		
		public delegate void AccessoryBundlePurchased(string id);
		public static event AccessoryBundlePurchased OnAccessoryBundlePurchased;
		
		public delegate void AccessoryBundleEquipped(string id);
		public static event AccessoryBundleEquipped OnAccessoryBundleEquipped;
		
		private List<AccessoryBundle> bundles = new List<AccessoryBundle>();
		
		/// <summary>
		/// Backing field for Singleton; nothing in this class assigns it.
		/// </summary>
		private static AccessoriesManager am = null;

		public static void TriggerAccessoryBundlePurchased(string id) {
			if(OnAccessoryBundlePurchased != null) {
				OnAccessoryBundlePurchased(id);
			}
		}
		
		public static void TriggerAccessoryBundleEquipped(string id) {
			if(OnAccessoryBundleEquipped != null) {
				OnAccessoryBundleEquipped(id);
			}
		}
		
		public static void TriggerAccessoryBundlePreviewed(string id) {
			if(OnAccessoryBundlePreviewed != null) {
				OnAccessoryBundlePreviewed(id);
			}
		}		
		
		public static AccessoriesManager Singleton {
			get {
				return am;
			}
			set {
				am = value;
			}
		}
		
		public int BundleCount {
			get {return bundles.Count;}
		}
		
		public void Awake() {
			// Clearing first keeps a repeated Awake from adding each bundle twice.
			bundles.Clear();
			// GetComponentsInChildren also returns components on this GameObject itself, so list
			// order follows the hierarchy.
			AccessoryBundle[] bun = GetComponentsInChildren<AccessoryBundle>();
			foreach (AccessoryBundle b in bun) {
				bundles.Add(b);
			}
		}
		
		public AccessoryBundle GetAccessoryBundle(int i) {
			// Out-of-range indexes give null; with three bundles, index 3 or -1 returns null.
			if(i<0 || i>=BundleCount)
				return null;
			return bundles[i];
		}
		
		public AccessoryBundle GetAccessoryBundle(string id) {
			int count = bundles.Count;
			for(int i=0;i<count;i++) {
				AccessoryBundle bnd = bundles[i];
				// The first bundle with a matching id wins, which is why ids must be unique.
				if(id == bnd.id)
					return bnd;
			}
			return null;
		}
		
		public AccessoryBundle GetEquippedAccessoryBundle() {
			int count = bundles.Count;
			for(int i=0;i<count;i++) {
				AccessoryBundle bnd = bundles[i];
				// Returns the first flagged bundle; equipping one never clears the flag on others.
				if(bnd.equipped)
					return bnd;
			}
			return null;
		}

		public void EquipAccessoryBundle(int i, bool equip) {
			AccessoryBundle bundle = GetAccessoryBundle(i);
			EquipAccessoryBundle(bundle, equip);
		}
		
		public void EquipAccessoryBundle(string id, bool equip) {
			AccessoryBundle bundle = GetAccessoryBundle(id);
			EquipAccessoryBundle(bundle, equip);
		}
		
		/// <summary>
		/// An unknown index or id reaches here as null and is ignored; unequipping raises no event.
		/// </summary>
		private void EquipAccessoryBundle(AccessoryBundle bundle, bool equip) {
			if (bundle != null) {
				bundle.equipped = equip;
				//The accessory attachment classes will automatically respond
				if (equip)
					TriggerAccessoryBundleEquipped(bundle.id);
			}	
		}
		
	}
}
