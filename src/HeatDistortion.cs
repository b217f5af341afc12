/*
 * Applies a heat-distortion post effect for the camera it is attached to. Start creates a
 * screen-sized color target with depth and a color-only heat target. It then adds a disabled
 * duplicate camera that sees only one named layer, while the main camera stops drawing that layer.
 * Each frame the main camera renders into the first target, and the duplicate draws the layer into
 * the heat target using that target's depth buffer. The material then combines both while blitting
 * to the screen. If any setup step fails, the effect stays off.
 */
using UnityEngine;
using online.common.services.photon;

public class HeatDistortion : MonoBehaviour
{
    public Material m_postpromaterial;
    /// <summary>
    /// The material receives 1 / m_divisor; for the default 64 that is 0.015625.
    /// </summary>
    public float m_divisor = 64.0f;

    RenderTexture m_rt;
    RenderTexture m_heat_rt;
    Camera m_cam;
    GameObject m_dupego;
    Camera m_dupecam;
    /// <summary>
    /// Starts true so the render callbacks do nothing until Start completes every step.
    /// </summary>
    bool m_failed = true;
    int m_layer = -1;

    /// <summary>
    /// Releases any render textures created so far and marks the effect off so OnPreRender and
    /// OnPostRender skip their work.
    /// </summary>
    void failed()
    {
        m_failed = true;
        if (m_rt != null)
        {
            Destroy(m_rt);
        }
        if (m_heat_rt != null)
        {
            Destroy(m_heat_rt);
        }
        m_rt = null;
        m_heat_rt = null;
    }
    // Use this for initialization
    void Start()
    {
        m_layer = LayerMask.NameToLayer(AuthenticatePhotonClientResponse.StopAllConnections("", 5446));
        if (m_layer == -1)
        {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 6930));
            failed();
            return;
        }
        m_rt = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
        if (m_rt == null)
        {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 8522));
            failed();
            return;
        }
        m_heat_rt = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        if (m_heat_rt == null)
        {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 9367));
            failed();
            return;
        }
        m_cam = this.gameObject.GetComponent<Camera>();
        if (m_cam == null)
        {
            Debug.Log(AuthenticatePhotonClientResponse.StopAllConnections("", 9258));
            failed();
            return;
        }
        m_dupego = new GameObject();
        m_dupego.transform.parent = m_cam.transform.parent;
        m_dupego.name = AuthenticatePhotonClientResponse.StopAllConnections("", 5209);
        m_dupego.AddComponent<Camera>();
        m_dupecam = m_dupego.GetComponent<Camera>();
        m_dupecam.CopyFrom(m_cam);
        // Removes the layer bit from the main camera and makes it the duplicate's only bit; for
        // layer 8 the duplicate mask is 256.
        m_cam.cullingMask = m_cam.cullingMask & ~(1 << m_layer);
        m_dupecam.cullingMask = 1 << m_layer;
        m_dupecam.targetTexture = null;
        m_dupecam.transform.parent = m_cam.transform.parent;
        // Nothing is cleared here because the duplicate draws over the heat target that
        // OnPostRender has already cleared to black.
        m_dupecam.clearFlags = CameraClearFlags.Nothing;
        m_dupecam.backgroundColor = Color.black;
        m_dupecam.enabled = false; // manually render him

        m_failed = false;
    }
#pragma warning disable 0618

    void OnPreRender()
    {
        if (!m_failed)
        {
            // Redirects the main camera into m_rt for this frame; OnPostRender sets the target
            // back to null.
            m_cam.targetTexture = m_rt;
        }
    }

    void OnPostRender()
    {
        if (!m_failed)
        {
            // Depth comes from m_rt and only color is cleared, so heat-layer objects are
            // depth-tested against the main scene.
            Graphics.SetRenderTarget(m_heat_rt.colorBuffer, m_rt.depthBuffer);
            GL.Clear(false, true, Color.black); // clear heat rt
            m_dupecam.SetTargetBuffers(m_heat_rt.colorBuffer, m_rt.depthBuffer);
            m_dupecam.Render();
            m_cam.targetTexture = null; // dont render m anymore
            m_postpromaterial.SetTexture(AuthenticatePhotonClientResponse.StopAllConnections("", 6196), m_heat_rt);
            m_postpromaterial.SetFloat(AuthenticatePhotonClientResponse.StopAllConnections("", 7006), 1.0f / m_divisor);
            // A null destination blits the combined result to the screen.
            Graphics.Blit(m_rt, null, m_postpromaterial);
        }
    }
}
