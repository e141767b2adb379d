/*
 * Keeps a stack of fog and ambient-light settings and blends Unity's RenderSettings toward the top
 * entry over time. Index 0 holds the scene's settings, captured at Start. Volumes Push and Pop
 * entries, and each change restarts the UpdateSettings coroutine, which interpolates from whatever
 * RenderSettings currently hold. EventManager's checkpoint, lose and revive events trim the stack:
 * a checkpoint records the current top index, a loss cuts back to the default entry, and a revive
 * cuts back to the recorded index. Start clears the list, so any Push before Start is lost.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValroVio {

    public class RenderManager : MonoBehaviour {

        /// <summary>
        /// Set in Start and cleared in OnDestroy, so callers such as the volumes test it for null
        /// before use.
        /// </summary>
        private static RenderManager singleton = null;

        public static RenderManager Singleton
        {
            get { return singleton; }
            set { singleton = value; }
        }

        /// <summary>
        /// Stack index that a revive trims back to; 0 leaves only the default entry.
        /// </summary>
        private int lastCheckpointIndex = 0;

        /// <summary>
        /// Blend progress per second: at 5, a full transition takes about 0.2 seconds of frame
        /// time.
        /// </summary>
        public float transitionSpeed = 5f;

        private List<RenderProperties> renderPropertiesStack = new List<RenderProperties>();

        void Start() {
            // A second instance only logs the error and still takes over the Singleton.
            if (Singleton != null) {
                Debug.LogError("Additional RenderManager found!");
            }

            Singleton = this;

            RenderProperties defaultProperties = new RenderProperties();
            defaultProperties.LoadFromRenderSettings();
            renderPropertiesStack.Clear();
            renderPropertiesStack.Add(defaultProperties);

            EventManager.OnLose += OnLose;
            EventManager.OnRevive += OnRevive;
            EventManager.OnNewCheckpoint += OnNewCheckpoint;
        }
        
        void OnDestroy() {
            Singleton = null;

            EventManager.OnLose -= OnLose;
            EventManager.OnRevive -= OnRevive;
            EventManager.OnNewCheckpoint -= OnNewCheckpoint;
        }

        void Refresh() {
            // Stopping first means a new change interrupts a running blend, and the new blend
            // starts from the values it left behind.
            StopCoroutine("UpdateSettings");
            StartCoroutine("UpdateSettings");
        }

        IEnumerator UpdateSettings() {
            // Start always leaves the default entry in place, so this only guards a stack that has
            // been emptied.
            if (renderPropertiesStack.Count <= 0)
                yield break;

            RenderProperties current = renderPropertiesStack[renderPropertiesStack.Count - 1];

            // Fog
            bool startFog = RenderSettings.fog;
            Color startAmbientLight = RenderSettings.ambientLight;
            Color startFogColor = RenderSettings.fogColor;
            float startFogDensity = RenderSettings.fogDensity;
            float startFogStartDistance = RenderSettings.fogStartDistance;
            float startFogEndDistance = RenderSettings.fogEndDistance;
            // With fog currently off, the start values are replaced: the target's colour, density
            // 0 and a 0–500 range, so fading in does not begin from stale fog values.
            if (!RenderSettings.fog) {
                startFogColor = current.fogColor;
                startFogDensity = 0f;
                startFogStartDistance = 0f;
                startFogEndDistance = 500f;
            }

            bool endFog = current.fog;
            Color endFogColor = current.fogColor;
            float endFogDensity = current.fogDensity;
            float endFogStartDistance = current.fogStartDistance;
            float endFogEndDistance = current.fogEndDistance;
            Color endAmbientLight = current.ambientLight;
            // A fog-off target fades to density 0 and a 0–500 range with the starting colour, and
            // fog is switched off only after the loop.
            if (!current.fog) {
                endFogColor = startFogColor;
                endFogDensity = 0f;
                endFogStartDistance = 0f;
                endFogEndDistance = 500f;
            }

            float lerp = 0f;
            // At 60 fps and speed 5, each step adds about 0.083, so the blend takes about 12
            // frames.
            while (lerp < 1f) {
                lerp += Time.deltaTime * transitionSpeed;

                RenderSettings.fogColor = Color.Lerp(startFogColor, endFogColor, lerp);
                RenderSettings.fogDensity = Mathf.Lerp(startFogDensity, endFogDensity, lerp);
                RenderSettings.fogStartDistance = EaseOut(startFogStartDistance, endFogStartDistance, lerp);
                RenderSettings.fogEndDistance = EaseOut(startFogEndDistance, endFogEndDistance, lerp);

                RenderSettings.ambientLight = Color.Lerp(startAmbientLight, endAmbientLight, lerp);

                // Fog stays on during the blend if either end uses it, so a fade in or out is
                // visible.
                RenderSettings.fog = startFog || endFog;

                yield return null;
            }

            RenderSettings.fog = endFog;
        }

        /// <summary>
        /// Sine ease-out: at t = 0.5 it returns start plus about 70.7% of the distance.
        /// </summary>
        float EaseOut(float start, float end, float t) {
            return Mathf.Sin(t * Mathf.PI * 0.5f) * (end - start) + start;
        }

        void OnNewCheckpoint(Checkpoint checkpoint) {
            // Records the current top, so a revive keeps every entry up to and including it.
            lastCheckpointIndex = renderPropertiesStack.Count - 1;
        }

        void OnLose() {
            // After a loss the checkpoint no longer protects any pushed entries.
            lastCheckpointIndex = 0;
            ResetTo(0);
        }

        void OnRevive() {
            ResetTo(lastCheckpointIndex);
        }

        public void Push(RenderProperties properties) {
            renderPropertiesStack.Add(properties);
            Refresh();
        }

        /// <summary>
        /// Removes the given volume's own entry, wherever it is in the stack; an entry ResetTo has
        /// already dropped is not found, and the default entry at index 0 is never removed.
        /// </summary>
        public void Pop(RenderProperties properties) {
            int index = renderPropertiesStack.LastIndexOf(properties);
            if (index > 0) {
                renderPropertiesStack.RemoveAt(index);
                Refresh();
            }
        }

        void ResetTo(int target) {
            // With 4 entries and a target of 1, this removes the entries at indices 2 and 3. When
            // nothing is above the target, there is no removal and no refresh.
            if (renderPropertiesStack.Count > target + 1) {
                renderPropertiesStack.RemoveRange(target + 1, renderPropertiesStack.Count - target - 1);
                Refresh();
            }
        }
    }
}
