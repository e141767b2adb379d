/*
 * Plays a row of tweens as a Player moves across a box collider. The player's x position across
 * the box width decides how many tweens from the start of the array are running. Each newly
 * started tween plays the tune clip, at a pitch that rises with that count.
 */
using UnityEngine;
using PathologicalGames;
using DarkTonic.MasterAudio;

namespace ValroVio {
	[RequireComponent(typeof(BoxCollider))]
	public class CollisionSequence : MonoBehaviour {
		public UITweener[] tweens;
		public AudioClip tuneClip;

		BoxCollider boxCollider;
		Player player;

		void Start () {
			boxCollider = GetComponent<BoxCollider>();

			for (int i = 0; i < tweens.Length; ++i) {
				tweens[i].enabled = false;
			}
		}
		
		void OnCollisionEnter(Collision col) {
			Player player = col.gameObject.GetComponent<Player>();
			if (player != null) {
				this.player = player;
			}
		}

		void OnCollisionExit(Collision col) {
			if (col.gameObject.GetComponent<Player>() != null) {
				player = null;
			}
		}

		void OnCollisionStay(Collision col) {
			if (tweens == null) return;
			if (player == null) return;

			float playerRelativePos = player.cachedTransform.position.x - boxCollider.transform.position.x;
			// Maps the player's x to 0 at the box's left edge and 1 at its right edge; for a
			// 10-wide box with the player 2.5 right of centre, (2.5+5)/10 = 0.75, and with 8
			// tweens the count rounds to 6.
			float playerRelativeOffset = (playerRelativePos + 0.5f*boxCollider.size.x) / boxCollider.size.x;
			int count = Mathf.RoundToInt(playerRelativeOffset * tweens.Length);
			// At or past the right edge the count reaches the array length and nothing starts,
			// which also keeps the index i within range.
			if (count < tweens.Length) {
				for (int i = 0; i <= count; ++i) {
					if (!tweens[i].isActiveAndEnabled) {
						tweens[i].enabled = true; 
						tweens[i].ResetToBeginning();
						tweens[i].PlayForward();
						if (tuneClip != null) {
							MasterAudio.PlaySound(tuneClip.name, 1, 0.8f + (0.4f*count/tweens.Length));
						}
					}
				}
			}
		}
	}
}
