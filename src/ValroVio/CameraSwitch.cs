/*
 * Marks a trigger volume with a camera view type and distance; it only holds data and has no
 * behaviour of its own.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class CameraSwitch : MonoBehaviour {
		public enum Type {
			Side,
			Back,
			Front
		};

		public Type type;
		[Tooltip("Distance maintained from anchor point")]
		public float distance;
	}
}
