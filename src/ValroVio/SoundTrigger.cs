/*
 * When a collider with a Player component enters, plays the assigned clip through MasterAudio. It
 * uses the clip's name and this object's transform.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace ValroVio {
    [RequireComponent(typeof(Collider))]
    public class SoundTrigger : MonoBehaviour {

        public AudioClip sound;

        void OnTriggerEnter(Collider otherCollider) {
            if (otherCollider.GetComponent<Player>() != null && sound != null) {
                MasterAudio.PlaySound3DAndForget(sound.name, transform);
            }
        }
    }
}
