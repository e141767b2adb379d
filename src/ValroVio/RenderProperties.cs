/*
 * Holds a value snapshot of the scene's fog settings and ambient light, filled from RenderSettings
 * on demand.
 */
using UnityEngine;

namespace ValroVio
{
public struct RenderProperties {

    public bool fog;
    public Color fogColor;
    public FogMode fogMode;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;
    public Color ambientLight;

    /// <summary>
    /// Because this is a struct, the call fills only the variable it is called on, and an earlier
    /// copy keeps its old values.
    /// </summary>
    public void LoadFromRenderSettings()
    {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogMode = RenderSettings.fogMode;
        fogDensity = RenderSettings.fogDensity;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
        ambientLight = RenderSettings.ambientLight;
    }
}
}
