/*
 * On Awake, applies the bias, anisotropic level 2, trilinear filtering and clamp wrapping to the
 * main texture of each renderer on this object and its children. The change is made to the shared
 * texture, so every other user of it changes too.
 */
using UnityEngine;

public class SetMipMapBias : MonoBehaviour {
	
	public float bias = -0.65f;
	
	void Awake() {
		Component[] components = gameObject.GetComponentsInChildren(typeof(Renderer));
		Renderer r;
		foreach(Component renderer in components) {
			r = (Renderer)renderer;
			if(r.sharedMaterial != null && r.sharedMaterial.mainTexture != null) {
				r.sharedMaterial.mainTexture.mipMapBias = bias;
				r.sharedMaterial.mainTexture.anisoLevel = 2;
				r.sharedMaterial.mainTexture.filterMode = FilterMode.Trilinear;
				r.sharedMaterial.mainTexture.wrapMode = TextureWrapMode.Clamp;
			}
		}
	}
}
