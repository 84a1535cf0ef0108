/*
 * When enabled, swaps shaders on the materials of every renderer found in the scene, using a
 * serialized list of original-to-replacement shader pairs.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class AutoMobileShaderSwitch : MonoBehaviour
    {
        [SerializeField] private ReplacementList m_ReplacementList;


        [Serializable]
        public class ReplacementDefinition
        {
            public Shader original;
            public Shader replacement;
        }

        [Serializable]
        public class ReplacementList
        {
            public ReplacementDefinition[] items = new ReplacementDefinition[0];
        }


        private void OnEnable()
        {
            // Every material in the scene whose shader is an original of the list gets its replacement.
            foreach (var r in FindObjectsOfType<Renderer>())
            {
                // Shared materials are edited, so the change reaches every object that uses that
                // material rather than a per-renderer copy.
                foreach (var material in r.sharedMaterials)
                {
                    foreach (var item in m_ReplacementList.items)
                    {
                        if (material.shader == item.original)
                        {
                            material.shader = item.replacement;
                            // Stops at the first matching pair, so if an original is listed twice
                            // only its earliest replacement applies.
                            break;
                        }
                    }
                }
            }
        }
    }
}
