using UnityEngine;

namespace ValroVio {
	public class Accessory : MonoBehaviour {
		public enum Type {
			/// <summary>
			/// Each attachment shows only the accessory whose type matches its own.
			/// </summary>
			Hat, LeftLeg, RightLeg, LeftArm, RightArm, Body
		};
		public Transform modelPrefab;
		public Type type;
	}
}
