/*
 * Replaces TextMeshPro materials with copies that use the shader of the same name under "Soft
 * Mask/", so masked text renders through that shader.
 */
using UnityEngine;

namespace SoftMasking.TextMeshPro
{
    [GlobalMaterialReplacer]
    public class MaterialReplacer : IMaterialReplacer
    {
        public int order { get { return 10; } }

        public Material Replace(Material material)
        {
            if (material && material.shader && material.shader.name.StartsWith("TextMeshPro/"))
            {
                var shader = Shader.Find("Soft Mask/" + material.shader.name);
                if (shader)
                {
                    // A new material is made on each call, and the source keeps its own shader.
                    var result = new Material(shader);
                    result.CopyPropertiesFromMaterial(material);
                    return result;
                }
            }
            // Null means no replacement: the material is not TextMeshPro, or no matching soft-mask
            // shader exists.
            return null;
        }
    }
}
