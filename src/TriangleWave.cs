using UnityEngine;

public class TriangleWave : MonoBehaviour {

    public static float SmoothCurve(float x) {
        // This is the smoothstep curve 3x² − 2x³. It maps 0 to 0 and 1 to 1 with zero slope at
        // both ends, so inputs belong in [0, 1].
        return  x * x * (3f - 2f * x);
    }

	public static float ValueAt(float x) {
		// A triangle wave with period 1 and range [0, 1]. For example, ValueAt(0) = 0,
		// ValueAt(0.25) = 0.5 and ValueAt(0.5) = 1.
		return Mathf.Abs((x+ 0.5f - Mathf.Floor(x + 0.5f))*2f - 1f);
	}
	
	public static float SmoothTriangleWave(float x) {
		return SmoothCurve(ValueAt(x));
	}
}
