/*
 * At startup, and also in the editor, writes the colors and positions of this object's child
 * lights into indexed vector properties of the renderer's shared material. All four slots first
 * get default values; then each light fills its own index. Because the material is shared, every
 * renderer using it sees these values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlackcombLocalLight : MonoBehaviour
{
    public bool m_continuousRefresh = false;

    // Use this for initialization
    void Start()
    {
        Light[] lights = GetComponentsInChildren<Light>(true);

        // check renderer for material
        Renderer renderer = GetComponent<Renderer>();

        Material material = renderer.sharedMaterial;
        for (int j = 0; j < 4; ++j) {
            material.SetVector("_BlackcombLocalLightPos" + j, new Vector4(1000000f, 1000000f, 1000000f, 1000000f));
            material.SetVector("_BlackcombLocalLightColor" + j, transform.position + new Vector3(100f, 10f, 100f));
        }

        // The loop runs over every child light, so a fifth light or more writes property names
        // with index 4 and up, beyond the four slots set above.
        for (int j = 0; j < lights.Length; j++) {
            Light dirLight = lights[j];
            Color color = dirLight.color;
            float range = dirLight.range;
            float intensity = dirLight.intensity;

            // Each channel is scaled by range × intensity; color r 1, range 10 and intensity 2
            // give red 20.
            float red = color.r * range * intensity;
            float green = color.g * range * intensity;
            float blue = color.b * range * intensity;
            float alpha = color.a * range * intensity;

            material.SetVector("_BlackcombLocalLightColor" + j, new Vector4(red, green, blue, alpha));
            material.SetVector("_BlackcombLocalLightPos" + j, dirLight.transform.position);
        }
    }
}
