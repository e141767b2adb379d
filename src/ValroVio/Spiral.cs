/*
 * Draws a screen-space spiral transition with immediate-mode GL after its camera renders. Start
 * precomputes unit-circle points spaced thetaScale radians apart and a per-point falloff. Four
 * tweens set the spiral's position, band width, visible point range and radial growth, and they
 * restart on the first render after each enable. Each frame draws a white outline band and then a
 * black band, or a full black quad once the width tween reaches 1.
 */
namespace ValroVio {
  using UnityEngine;

  public class Spiral : MonoBehaviour {
    /// <summary>
    /// Shared by every Spiral and created only once.
    /// </summary>
    public static Material material;

    Vector3[] points = null;
    float[] pointDepth = null;

    public int numPoints = 1024;
    public float thetaScale = .1f;
    public float maxRadius = .5f;
    float width = 0f;
    public float outlineThickness = .01f;
    bool mustRestart = false;

    public TweenPosition tweenPos;
    public TweenScale tweenWidth;
    public TweenScale tweenSpirals;
    public TweenScale tweenGrowth;

    static void CreateMaterial() {
      if (!material) {
        material = new Material("Shader \"Spiral/Colored\" {SubShader { Pass { ZWrite Off Cull Off Fog { Mode Off }"
                            + "     BindChannels {"
                            + "      Bind \"vertex\", vertex Bind \"color\", color }} } }");
        material.hideFlags = HideFlags.HideAndDontSave;
        material.shader.hideFlags = HideFlags.HideAndDontSave;
      }
    }

    void Start() {
      CreateMaterial();

      points = new Vector3[numPoints];
      float curTheta = 0f;
      for (int i = 0; i < points.Length; ++i) {

        float x = Mathf.Cos(curTheta);
        float y = Mathf.Sin(curTheta);
        points[i] = new Vector3(x, y, 0);

        curTheta += thetaScale;
      }

      pointDepth = new float[points.Length];
      for (int i = 0; i < points.Length; ++i) {
        // Falloff runs from cos 0 = 1 at index 0 toward 0; e.g. with 1024 points, index 512 gives
        // cos(pi/4), about 0.707.
        pointDepth[i] = Mathf.Cos(Mathf.PI/2 * i / numPoints);
      }
    }

    void OnEnable () {
      // The tween restart waits for the next OnPostRender.
      mustRestart = true;
    }

    void RestartEffect() {
      tweenPos.ResetToBeginning();
      tweenPos.PlayForward();

      tweenWidth.ResetToBeginning();
      tweenWidth.PlayForward();

      tweenGrowth.ResetToBeginning();
      tweenGrowth.PlayForward();

      tweenSpirals.ResetToBeginning();
      tweenSpirals.PlayForward();

      mustRestart = false;
    }

    void OnPostRender() {
      if (!material) {
        return;
      }

      if (mustRestart) {
        RestartEffect();
      }
    
      GL.PushMatrix();
      // LoadOrtho maps the viewport to 0..1, so this quad covers the whole screen.
      GL.LoadOrtho();

      material.SetPass(0);
      if (tweenWidth.value.x >= 1f) {
        // draw a big black rectangle
        GL.Begin(GL.QUADS);
          GL.Color(Color.black);
          GL.Vertex3(0, 0, -1);
          GL.Vertex3(0, 1, -1);
          GL.Vertex3(1, 1, -1);
          GL.Vertex3(1, 0, -1);
        GL.End();

      } else {
        GL.Begin(GL.TRIANGLE_STRIP);
          GL.Color(Color.white);
          // The outline is drawn first and widened by outlineThickness, so the black band drawn
          // after it leaves only a rim. It appears only while the visible range spans 100 to
          // numPoints-100 points.
          GenerateSpiral(100, numPoints - 100, -2f, outlineThickness);
        GL.End();

        material.SetPass(0);
        GL.Begin(GL.TRIANGLE_STRIP);
          GL.Color(Color.black);
          GenerateSpiral(0, numPoints, -1f, 0f);
        GL.End();
      }
      
      GL.PopMatrix();
    }

    void GenerateSpiral(int minSize, int maxSize, float z, float padding = 0f) {

      float offset = maxRadius;
      // The tween's x and y choose the first and last point as fractions of numPoints; e.g. 0.25
      // and 0.75 of 1024 give points 256 to 768.
      int from = (int)(Mathf.Clamp01(tweenSpirals.value.x) * numPoints);
      int to = (int)(Mathf.Clamp01(tweenSpirals.value.y) * numPoints);
      int spirals = to - from;
      if(spirals < minSize || spirals > maxSize) {
        return;
      }

      for (int i = from; i < to; ++i) {
        // Half-width is half the current radius, at least 0.02, plus padding, scaled per axis by
        // tweenWidth.
        Vector3 spiralSize = (padding + Mathf.Max(.5f * offset, .02f)) * tweenWidth.value;
        Vector3 v1 = ScaleVectorFields(offset * Vector3.one - spiralSize, points[i % numPoints])  + tweenPos.value;
        Vector3 v2 = ScaleVectorFields(offset * Vector3.one + spiralSize, points[i % numPoints]) + tweenPos.value;

        // The radius is multiplied each step by growth and falloff; e.g. growth 0.99 at falloff 1
        // keeps 99%.
        offset = offset * tweenGrowth.value.x * pointDepth[i];

        // Outer and inner vertices alternate to form the strip's two edges.
        GL.Vertex3(v2.x, v2.y, v2.z + z);
        GL.Vertex3(v1.x, v1.y, v1.z + z);
      }
    }

    Vector3 ScaleVectorFields(Vector3 scale, Vector3 v) {
      return new Vector3(scale.x * v.x, scale.y * v.y, scale.z * v.z);
    }
  }
}
