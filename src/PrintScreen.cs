/*
 * Copies each rendered camera image into a texture that is created on first use and destroyed
 * along with this component.
 */
using UnityEngine;

public class PrintScreen : MonoBehaviour {
    public  RenderTexture   m_RT;
    void OnDestroy() {
        
        if (m_RT != null)
        {
            Destroy(m_RT);
        }
    }
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(m_RT == null) {
            // Sized at four pixels per world unit: orthographicSize 5 and aspect 1.5 give 30 by
            // 20.
            m_RT = new RenderTexture((int)(camera.orthographicSize * camera.aspect * 4), (int)(camera.orthographicSize * 4), 0);
            m_RT.format = RenderTextureFormat.RGB565;
            m_RT.filterMode = FilterMode.Bilinear;
            m_RT.anisoLevel = 0;
        }
        Graphics.Blit(source, m_RT);
    }
}
