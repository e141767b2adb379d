/*
 * When a collider enters this trigger and its name matches targetName, or targetName is empty, it
 * plays the named animation and pushes a non-kinematic rigidbody on that collider with the
 * impulse.
 */
using UnityEngine;

namespace ValroVio {
	[RequireComponent(typeof(Collider))]
	public class ActionCommand : MonoBehaviour {
		public Vector3 impulse;
		public string targetName = string.Empty;
		public string animationName = string.Empty;

		void OnTriggerEnter(Collider otherCollider) {
			if (otherCollider.name == targetName || targetName.Length <= 0) {
				if (animationName.Length > 0) {
					var animator = otherCollider.GetComponentInChildren<Animator>();
					if (animator != null) {
						animator.CrossFade(animationName, .25f);
					} else {
						// If the entrant has no child Animator, the animation is played on this
						// object's own legacy Animation component instead.
						if (animation != null)
							animation.Play(animationName);
					}
				}
				if (otherCollider.rigidbody != null && !otherCollider.rigidbody.isKinematic)
					otherCollider.rigidbody.AddForce(impulse);
			}
		}
	}
}
