/*
 * Editor-creatable asset holding a serialized list that pairs each shader with a template
 * material; nothing here enforces unique shaders or non-null entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MasterShaderConvertionTools
{
    [CreateAssetMenu(fileName = "MasterShaderConversionMap", menuName = "Master Shader Conversion/Create Master Shader Conversion Map")]
    public class MasterShaderMap : ScriptableObject
    {
        public List<ShaderTemplate> Entries = new List<ShaderTemplate>();
    }

    [Serializable]
    public class ShaderTemplate
    {
        public Shader Shader;
        public Material TemplateMaterial;
    }
}
