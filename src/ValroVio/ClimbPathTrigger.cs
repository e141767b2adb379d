/*
 * A trigger volume that only carries a reference to a climb path for other code to read.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class ClimbPathTrigger : MonoBehaviour {
		public ClimbPath path;
	}
}
