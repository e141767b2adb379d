/*
 * Raises a shake event with the set intensity and decay and shows an optional effect object. This
 * happens on enable when playOnEnable is set, or when a player-type entity enters its trigger or
 * collides with it.
 */
using UnityEngine;

namespace ValroVio
{
	public class ShakeEffect : MonoBehaviour
	{
		public float intensity = 0.1f;
		public float decay = 0.01f;
		public bool playOnEnable;
		public GameObject effect;
		
		/// <summary>
		/// The effect starts hidden; after this, this component only ever shows it.
		/// </summary>
		void Awake ()
		{
			if (effect != null) {
				effect.SetActive(false);
			}
		}
		
		void OnEnable ()
		{
			if (playOnEnable) {
				ShowEffect();
			}
		}
		
		void OnTriggerEnter (Collider otherCollider)
		{
			GameEnt player = (GameEnt)otherCollider.GetComponent(typeof(GameEnt));
			if (player == null) {
				return;
			}
			
			if ((player.Type & GameEnt.EntType.Player) != 0) {
				ShowEffect();
			}
		}
		
		void OnCollisionEnter (Collision col)
		{
			GameEnt player = (GameEnt)col.gameObject.GetComponent(typeof(GameEnt));
			if (player == null) {
				return;
			}
			
			if ((player.Type & GameEnt.EntType.Player) != 0) {
				ShowEffect();
			}
		}
		
		void ShowEffect ()
		{
			if (effect != null) {
				effect.SetActive(true);
			}
			
			EventManager.TriggerShake(intensity, decay);
		}
	}
}
