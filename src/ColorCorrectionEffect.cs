using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Color Correction (Ramp)")]
public class ColorCorrectionEffect : ImageEffectBase
{
	public Texture textureRamp;
	
	// Called by the camera to apply the image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// Set every frame so a ramp changed in the inspector shows at once, in the editor too.
		material.SetTexture ("_RampTex",textureRamp);
		Graphics.Blit (source, destination, material);
	}
}
