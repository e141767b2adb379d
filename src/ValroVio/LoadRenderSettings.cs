/*
 * Holds a copy of the scene's fog, ambient, skybox, halo and flare settings and swaps it in and
 * out. Enabling the component writes the stored values into RenderSettings, and disabling it reads
 * the live values back into the fields. A later enable therefore restores whatever was in effect
 * at disable time.
 */
using UnityEngine;

namespace ValroVio
{
public class LoadRenderSettings : MonoBehaviour {

    /// <summary>
    /// Right-clicking the fog field in the inspector runs LoadFromRenderSettings, which fills every
    /// field from the current scene.
    /// </summary>
    [ContextMenuItem("Load from Scene", "LoadFromRenderSettings")]
    public bool fog;
    public Color fogColor;
    public FogMode fogMode;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;

    public Color ambientLight;
    public Material skybox;
    public float haloStrength;
    public float flareStrength;
    public float flareFadeSpeed;

    void OnDisable()
    {
        LoadFromRenderSettings();
    }

    void OnEnable()
    {
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.ambientLight = ambientLight;
        RenderSettings.skybox = skybox;
        RenderSettings.haloStrength = haloStrength;
        RenderSettings.flareStrength = flareStrength;
        RenderSettings.flareFadeSpeed = flareFadeSpeed;

    }

    /// <summary>
    /// This is the field-for-field inverse of OnEnable, so a setting added to one must be added to
    /// the other.
    /// </summary>
    void LoadFromRenderSettings()
    {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogMode = RenderSettings.fogMode;
        fogDensity = RenderSettings.fogDensity;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
        ambientLight = RenderSettings.ambientLight;
        skybox = RenderSettings.skybox;
        haloStrength = RenderSettings.haloStrength;
        flareStrength = RenderSettings.flareStrength;
        flareFadeSpeed = RenderSettings.flareFadeSpeed;
    }



}
}
