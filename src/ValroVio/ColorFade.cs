using UnityEngine;
using System.Collections;

namespace ValroVio
{

/**
 * A helper class to fade our screen out.
 */
public class ColorFade : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and created at most once, so all fades draw with the same material.
    /// </summary>
    public static Material material;
    public float start;
    public float end = 1.0f;
    public float duration = 0.5f;
    bool mustRestart = false;

    float timeElapsed = 0;
    float startTime;

    static void CreateMaterial()
    {
        if (material == null)
        {
            // Draws vertex colors with alpha blending and no depth write or culling, so the quad's
            // color alpha alone decides how much of the screen it covers.
            material = new Material( "Shader \"Spiral/Colored\" {SubShader { Tags {\"RenderType\" = \"Transparent\" \"Queue\" = \"Transparent\"} Pass { ZWrite Off Cull Off Fog { Mode Off } Blend SrcAlpha OneMinusSrcAlpha    BindChannels {      Bind \"vertex\", vertex Bind \"color\", color }} } }");
            // HideAndDontSave keeps the material and shader out of the hierarchy and alive across
            // scene loads, so the static reference stays valid.
            material.hideFlags = HideFlags.HideAndDontSave;
            material.shader.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    void Start()
    {
        CreateMaterial();
    }

    void OnEnable()
    {
        // restart effect if effect is reenabled
        mustRestart = true;
    }

    void RestartEffect()
    {
        timeElapsed = 0;
        startTime = Time.realtimeSinceStartup;
        mustRestart = false;
    }

    void Update()
    {
        // we manually update the time as we wish (onpostrender is still called
        // when game is paused). use realtimeSinceStartup so it works in the editor as well
        if (!mustRestart)
        {
            timeElapsed = Time.realtimeSinceStartup - startTime;
        }        
    }

    void OnPostRender()
    {
        if (material == null)
        {
            return;
        }
        // The restart is taken here rather than in OnEnable, so the timer starts at the first
        // frame actually rendered after enabling.
        if (mustRestart)
        {
            RestartEffect();
        }
        // make sure we do nothing if we are done
        float alpha = Mathf.SmoothStep(start, end, timeElapsed / duration);
        
        // SmoothStep clamps the fraction to 0..1, so after duration the alpha holds at end. With
        // start 0, end 1 and duration 0.5, at 0.25 s the alpha is 0.5.
        if (alpha <= 0.01f )
        {
            return;
        }

        GL.PushMatrix();
        GL.LoadOrtho();
        // activate the first shader pass (in this case we know it is the only pass)
        material.SetPass(0);
        // draw a quad over the whole screen
        GL.Begin(GL.QUADS);
        GL.Color(new Color(1, 1, 1, alpha));               
        // LoadOrtho maps the screen to 0..1, so these four corners cover it exactly.
        GL.Vertex3(0.0f, 0.0f, -1.0f);
        GL.Vertex3(0.0f, 1.0f, -1.0f);
        GL.Vertex3(1.0f, 1.0f, -1.0f);
        GL.Vertex3(1.0f, 0.0f, -1.0f);
        GL.End();
        GL.PopMatrix();
    }
}
}
