/*
 * Draws a screen-space spotlight transition with immediate-mode GL after its camera renders. A
 * black triangle strip fills the space between a scaled circle and a ring ten units out, leaving
 * the circle open. Start precomputes the circle, and RestartEffect fetches and replays the
 * required tweens on the first render after each enable. Once the scale tween's x drops to 0.01 or
 * below, a full-screen black quad is drawn instead.
 */
namespace ValroVio {
  using UnityEngine;

  [RequireComponent(typeof(TweenPosition))]
  [RequireComponent(typeof(TweenScale))]
  public class Spotlight : MonoBehaviour {
    public static Material material;

    private Vector3[] points = null;
    private Vector3[] uvs = null;

    public float thetaScale = .1f;
    public float rotationSpeed = .5f;

    private TweenPosition tweenPos;
    private TweenScale tweenScale;

    private bool mustRestart = false;

    private float angle = 0f;

    static void CreateMaterial() {
      if (!material) {
        material = new Material("Shader \"Spotlight/Colored\" {SubShader { Pass { ZWrite Off Cull Off Fog { Mode Off }"
                            + "     BindChannels {"
                            + "      Bind \"vertex\", vertex Bind \"color\", color }} } }");
        material.hideFlags = HideFlags.HideAndDontSave;
        material.shader.hideFlags = HideFlags.HideAndDontSave;
      }
    }

    void Start() {
      CreateMaterial();

      // e.g. thetaScale 0.1 gives 62, and the loop writes 64 points, running just past 2π so the
      // strip closes.
      int numPoints = (int)(Mathf.PI*2/thetaScale);
      points = new Vector3[numPoints + 2];
      int index = 0;
      for (float theta = 0; theta <= 2 * Mathf.PI + thetaScale; theta += thetaScale) {

        float x = Mathf.Cos(theta);
        float y = Mathf.Sin(theta);
        Vector3 pos = new Vector3(x, y, 0);
        points[index] = pos;

        index++;
      }

      float invNumPoints = 1.0f / points.Length;
      uvs = new Vector3[2 * points.Length];
      for (int i = 0; i < points.Length; ++i) {
        float pointDist = i * invNumPoints;
        uvs[2 * i] = new Vector3(pointDist, 1f, 0);
        uvs[2 * i + 1] = new Vector3(pointDist, 0f, 0f);
      }

    }

    void OnEnable () {
      mustRestart = true;
    }

    void RestartEffect() {
      // Fetched here, before any drawing reads them on this render.
      tweenPos = GetComponent<TweenPosition>();
      tweenScale = GetComponent<TweenScale>();

      tweenPos.ResetToBeginning();
      tweenPos.PlayForward();

      tweenScale.ResetToBeginning();
      tweenScale.PlayForward();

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
      GL.LoadOrtho();
      // Clears the modelview so vertices stay in 0..1 viewport units.
      GL.LoadIdentity();
      material.SetPass(0);

      // A near-zero scale means the hole has closed, so the whole screen goes black.
      if (tweenScale.value.x <= .01f) {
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
          GL.Color(Color.black);
          GenerateSpotlight();
        GL.End();
      }

      GL.PopMatrix();


    }

    void GenerateSpotlight() {
      for (int i = 0; i < points.Length; ++i) {
        Vector3 scaledPoint = ScaleVectorFields(tweenScale.value, points[i]);
        Vector3 v = scaledPoint + tweenPos.value;

        // Same direction pushed ten units out, well past the viewport, so the strip darkens
        // everything outside the circle.
        Vector3 to = 10*scaledPoint.normalized + tweenPos.value;
        GL.Vertex3(to.x, to.y, to.z);
        GL.Vertex3(v.x, v.y, v.z);
      }
    }

    Vector3 ScaleVectorFields(Vector3 scale, Vector3 v) {
      return new Vector3(scale.x * v.x, scale.y * v.y, scale.z * v.z);
    }
  }
}
