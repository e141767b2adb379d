/*
 * Plays a clip at a world position through a temporary audio source and ignores a null clip.
 */
using UnityEngine;

namespace ValroVio {
    public class SoundManager : MonoBehaviour {

        public static void PlaySound(AudioClip clip, Vector3 pos) {
            if (clip != null) AudioSource.PlayClipAtPoint(clip, pos);
        }
	}
}
