/*
 * Raises the game-text event when a Player enters, passing the text unchanged or, when localize is
 * set, its value looked up through the language manager.
 */
using UnityEngine;
using SmartLocalization;

namespace ValroVio {
	public class GameTextTrigger : MonoBehaviour {
		public string text;
		public bool localize;

		void OnTriggerEnter(Collider otherCollider) {
			if (otherCollider.GetComponent<Player>() != null) {
				var str = localize?LanguageManager.Instance.GetTextValue(text):text;
				EventManager.TriggerGameText(str);
			}
		}
	}
}
