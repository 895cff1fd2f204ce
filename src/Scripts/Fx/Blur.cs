/*
 * Camera image effect that shrinks the image by downscaleFactor, runs it Passes times through
 * EffectMaterial (or a plain copy without one) and writes the result out. At factor 4, 1920×1080
 * is processed at 480×270; with Passes 0 the image is copied unchanged.
 */
using UnityEngine;

public class Blur : MonoBehaviour {
    public Material EffectMaterial;
    public int      Passes = 1;
    public float    downscaleFactor = 4;

    private void OnRenderImage(RenderTexture src, RenderTexture dst) {
        if (Passes > 0) {
            int              width = (int)(src.width / downscaleFactor), height = (int)(src.height / downscaleFactor);
            RenderTexture    rt = RenderTexture.GetTemporary(width, height, src.depth);
            Graphics.Blit(src, rt);

            for (int i = 0; i < Passes; i++) {
                var rt2 = RenderTexture.GetTemporary(width, height);
                if (EffectMaterial != null) {
                    Graphics.Blit(rt, rt2, EffectMaterial);
                } else {
                    Graphics.Blit(rt, rt2);
                }

                // Each temporary is released once the next pass has read it, so at most two are
                // held at a time.
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;
            }

            Graphics.Blit(rt, dst);
            RenderTexture.ReleaseTemporary(rt);
        } else {
            Graphics.Blit(src, dst);
        }
    }
}
