/*
 * Scrolls one material's texture offset by uvAnimationRate per second, but only while the renderer
 * is visible.
 */
using UnityEngine;

namespace ValroVio {
    public class ScrollingUVs : MonoBehaviour {
		public int    materialIndex = 0;
        public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
		public string  textureName = "_MainTex";
	
		Vector2 uvOffset = Vector2.zero;
        Material targetMaterial; 
	
	    void Start() {
            // Reading materials gives this renderer its own instances, so other objects that share
            // the material do not scroll.
            targetMaterial = renderer.materials[materialIndex];
	    }
	
	    void LateUpdate() {
			if (renderer.isVisible) {
	            uvOffset += (uvAnimationRate * Time.deltaTime);
	            // Wraps each axis below 1 in size: for example, 1.3 becomes 0.3, while negative
	            // rates keep negative remainders.
	            uvOffset.x = uvOffset.x % 1f;
	            uvOffset.y = uvOffset.y % 1f;
	            if (renderer.enabled) {
	                targetMaterial.SetTextureOffset(textureName, uvOffset);
	            }
			}
	    }
	}
}
