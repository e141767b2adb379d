/*
 * Describes one accessory: the model prefab to spawn and the body slot it fits.
 */
using UnityEngine;

namespace ValroVio {
	public class Accessory : MonoBehaviour {
		public enum AccessoryType {
			Hat, LeftLeg, RightLeg, LeftArm, RightArm, Body
		};
		public Transform modelPrefab;
		public AccessoryType type;
	}
}
