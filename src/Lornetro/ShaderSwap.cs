/*
 * Replaces the shader on every material of the outline-shaded renderers under the nearest
 * VisualPlayerAgent with the shader of the assigned material, then restores the originals.
 * OnEnable and OnDisable both call Deactivate, which restores the saved shaders and clears the
 * flag. The next LateUpdate sees the cleared flag and calls Activate, which finds the renderers,
 * records their shaders and applies the swap. The flag starts true, so nothing is swapped before
 * the first OnEnable, and nothing is swapped while the component is disabled.
 */
using System;
using System.Collections.Generic;
using Lornetro;
using UnityEngine;

namespace Lornetro
{
    public class ShaderSwap : MonoBehaviour
    {
        public Material material;

        List<Renderer> meshRenderers;
        List<Shader> originalShaders;

        bool bHasFoundMeshRenderers = true;

        List<Renderer> FindMeshRenderer()
        {
            meshRenderers = new List<Renderer>();

            VisualPlayerAgent agent = null;

            Transform trans = transform;
            // Walks up from this object until a VisualPlayerAgent is found. If there is none,
            // trans ends at the hierarchy root, so the renderer search below covers the whole
            // hierarchy.
            while (agent == null && trans != null)
            {
                agent = trans.GetComponent<VisualPlayerAgent>();

                if (agent == null && trans.parent != null)
                {
                    trans = trans.parent;
                }
                else
                {
                    break;
                }
            }

            // Inactive children are included. Only renderers whose first material's shader name
            // contains "OutlineTintHB" are kept.
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
            if (renderers != null)
            {
                for (int i = 0; i < renderers.Length; ++i)
                {
                    // only add renderers whose shader has an outline
                    if (renderers[i].material.shader.name.Contains("OutlineTintHB"))
                    {
                        meshRenderers.Add(renderers[i]);
                    }
                }
            }

            return meshRenderers;
        }


        void Activate()
        {
            Shader shader = material.shader;

            if (meshRenderers == null || meshRenderers.Count == 0)
            {
                meshRenderers = FindMeshRenderer();

                if (meshRenderers != null)
                {
                    bHasFoundMeshRenderers = true;

                    originalShaders = new List<Shader>();
                    // Filled renderer by renderer and slot by slot, the same order Deactivate
                    // reads it back in. The renderer list and each renderer's material count
                    // therefore must not change between the two.
                    for (int i = 0; i < meshRenderers.Count; ++i)
                    {
                        Renderer renderer = meshRenderers[i];
                        for (int slot = 0; slot < renderer.materials.Length; ++slot)
                        {
                            originalShaders.Add(renderer.materials[slot].shader);
                        }
                    }
                }
            }

            if (meshRenderers != null)
            {
                BlackShaderManager shaderManager = GameplayServiceLocatorHelper.Get<ScenarioManager>().GetActiveShaderManager();
                for (int i = 0; i < meshRenderers.Count; ++i)
                {
                    Renderer renderer = meshRenderers[i];
                    for (int slot = 0; slot < renderer.materials.Length; ++slot)
                    {
                        renderer.materials[slot].shader = shader;
                        // Each changed material is passed to the active scenario's
                        // BlackShaderManager through UpdateExternalMaterial.
                        shaderManager.UpdateExternalMaterial(renderer.materials[slot]);
                    }
                }
            }

        }

        void Deactivate()
        {
            if (meshRenderers != null && originalShaders != null)
            {
                int shaderIndex = 0;
                for (int i = 0; i < meshRenderers.Count; ++i)
                {
                    Renderer renderer = meshRenderers[i];
                    for (int slot = 0; slot < renderer.materials.Length; ++slot)
                    {
                        renderer.materials[slot].shader = originalShaders[shaderIndex++];
                    }
                }
            }

            meshRenderers = null;
            originalShaders = null;

            bHasFoundMeshRenderers = false;
        }

        public void OnEnable()
        {
            Deactivate();
        }

        public void OnDisable()
        {
            Deactivate();
        }

        public void LateUpdate()
        {
            if (bHasFoundMeshRenderers == false)
            {
                Activate();
            }
        }
    }
}
