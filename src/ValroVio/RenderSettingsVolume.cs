/*
 * A trigger volume that applies its own fog and ambient light while the player is inside it. On
 * player entry it copies its inspector fields into its single RenderProperties object and pushes
 * that object to RenderManager. On exit it pops the same object. The "Load from Scene" context
 * menu fills the fields from the current RenderSettings, so a volume can start from the scene's
 * look.
 */
using UnityEngine;

namespace ValroVio {
    public class RenderSettingsVolume : MonoBehaviour {

        [ContextMenuItem("Load from Scene", "LoadFromRenderSettings")]
        public bool fog = false;
        public Color fogColor;
        public FogMode fogMode;
        public float fogDensity;
        public float fogStartDistance;
        public float fogEndDistance;
        public Color ambientLight;

        /// <summary>
        /// This one object is reused for every push and pop of this volume.
        /// </summary>
        RenderProperties properties = new RenderProperties();

        public void LoadFromRenderSettings() {
            fog = RenderSettings.fog;
            fogColor = RenderSettings.fogColor;
            fogMode = RenderSettings.fogMode;
            fogDensity = RenderSettings.fogDensity;
            fogStartDistance = RenderSettings.fogStartDistance;
            fogEndDistance = RenderSettings.fogEndDistance;
            ambientLight = RenderSettings.ambientLight;
        }

        /// <summary>
        /// Fields are copied only at entry, so inspector changes made while inside take effect on
        /// the next entry.
        /// </summary>
        void UpdateProperties() {
            properties.fog = fog;
            properties.fogColor = fogColor;
            properties.fogMode = fogMode;
            properties.fogDensity = fogDensity;
            properties.fogStartDistance = fogStartDistance;
            properties.fogEndDistance = fogEndDistance;
            properties.ambientLight = ambientLight;
        }

        void OnTriggerEnter(Collider otherCollider) {
            // Only the collider on the player's own transform matches; a collider on a child
            // object of the player does not. With no RenderManager, nothing is pushed.
            if (otherCollider.transform == Player.Singleton.transform &&
                RenderManager.Singleton != null) {
                UpdateProperties();
                RenderManager.Singleton.Push(properties);
            }
        }

        /// <summary>
        /// Exit removes this volume's own entry, in whatever order volumes are left.
        /// </summary>
        void OnTriggerExit(Collider otherCollider) {
            if (otherCollider.transform == Player.Singleton.transform &&
                RenderManager.Singleton != null) {
                RenderManager.Singleton.Pop(properties);
            }
        }
    }
}
