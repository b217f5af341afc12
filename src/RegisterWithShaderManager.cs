/*
 * Finds the scene's BlackShaderManager when enabled and hands it the first directional light among
 * this object's lights and its children's, inactive ones included. On disable it clears that light
 * and drops the manager, so the next enable searches again.
 */
using System;
using UnityEngine;

public class RegisterWithShaderManager : MonoBehaviour
{
  [NonSerialized] private BlackShaderManager shaderManager;
  [NonSerialized] private Light m_registeredLight;

  private void OnEnable()
  {
    Register();
  }

  private void OnDisable()
  {
    if (shaderManager != null)
    {
      shaderManager.ClearDirLight(m_registeredLight);
      shaderManager = null;
    }
  }

  public void Register()
  {
    if (shaderManager == null)
    {
      shaderManager = FindObjectOfType<BlackShaderManager>();
    }

    if (shaderManager != null)
    {
      Light[] m_lights = GetComponentsInChildren<Light>(true);

      foreach (Light light in m_lights)
      {
        if (light.type == LightType.Directional)
        {
          m_registeredLight = light;
          shaderManager.SetDirLight(light);
          // Stops at the first directional light; any others are ignored.
          break;
        }
      }
    }
  }
}
