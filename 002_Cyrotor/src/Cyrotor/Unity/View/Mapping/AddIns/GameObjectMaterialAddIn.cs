/*
 * Handles Material nodes. When a shader resource loads, it replaces each renderer material with a
 * new material using that shader, and keeps a suffix taken from each old material's name. It then
 * fills texture slots from resource paths built out of the node's Path, Prefix, Name and Suffix,
 * that per-material suffix, and a map key such as _DIFF. A slot is filled only when the material
 * has the matching shader property. At the end the edited array is assigned back to the renderer.
 */
namespace Cyrotor.Unity.View.Mapping.AddIns
{
    using System.Collections.Generic;

    using Cyrotor.Unity.View.Mapping.Xml.Advanced;

    using UnityEngine;

    public class GameObjectMaterialAddIn : SimulationObjectTraversal.AddIn
    {
        /// <summary>
        /// Maps the end of a texture file name to the shader property it fills; each entry is tried
        /// on its own.
        /// </summary>
        private Dictionary<string, string> correspondence;

        public GameObjectMaterialAddIn()
        {
            this.correspondence = new Dictionary<string, string>();
            this.correspondence.Add("_DIFF", "_MainTex");
            this.correspondence.Add("_ILUM", "_SelfIlluminMap");
            this.correspondence.Add("_NORM", "_BumpMap");
            this.correspondence.Add("_OPA", "_AlphaMap");
            this.correspondence.Add("_SPEC", "_SpecMap");
        }

        public override void OnEnter(Xml.XmlNode node, ref GameObject gameObject, ISimulationObjectTraversal traversal)
        {
            // Objects without a renderer are left untouched, whatever the node type.
            if (gameObject.renderer == null)
            {
                return;
            }

            if (node is XmlGameObjectMaterialNode)
            {
                XmlGameObjectMaterialNode xmlGameObjectMaterialNode = node as XmlGameObjectMaterialNode;

                Material[] materials = gameObject.renderer.materials;
                // Stays empty when no shader is given or it does not load, so every material then
                // uses an empty baseName.
                List<string> names = new List<string>(materials.Length);

                if (!string.IsNullOrEmpty(xmlGameObjectMaterialNode.ShaderName))
                {
                    string shaderResourcePath = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.ShaderName).ToString();
                    Shader shader = UnityEngine.Resources.Load(shaderResourcePath) as Shader;

                    if (shader != null)
                    {
                        for (int i = 0; i < materials.Length; i++)
                        {
                            string materialName = materials[i].name;

                            // The new material keeps nothing from the old one; only the name read
                            // above carries over, as baseName.
                            materials[i] = new Material(shader);

                            // Keeps the part after "-base" or after the last '-': "rock-base_02
                            // (Instance)" becomes "_02", and "wall-b" becomes "b".
                            materialName = materialName.Replace("(Instance)", string.Empty).Replace("(instance)", string.Empty).Trim();
                            if (materialName.Contains("-base"))
                            {
                                materialName = materialName.Substring(materialName.IndexOf("-base") + "-base".Length);
                            }
                            else
                            {
                                int js = materialName.LastIndexOf('-');
                                if (js != -1)
                                {
                                    materialName = materialName.Substring(js + 1);
                                }
                            }

                            names.Add(materialName);
                        }
                    }
                }

                string path = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Path).ToString();
                // For example "Tex\Units" becomes "Tex/Units/". An empty path stays empty, so no
                // leading slash appears.
                if (!path.Equals(string.Empty))
                {
                    path = path.Replace('\\', '/');
                    if (!path.EndsWith("/"))
                    {
                        path += '/';
                    }
                }

                string prefix = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Prefix).ToString();
                string name = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Name).ToString();
                string suffix = traversal.InterpreterContext.Evaluate(xmlGameObjectMaterialNode.Suffix).ToString();

                for (int i = 0; i < materials.Length; i++)
                {
                    string baseName = (i < names.Count) ? names[i] : string.Empty;
                    // Example: path "Tex/", prefix "", name "Tank", suffix "_red", baseName "_02"
                    // tries "Tex/Tank_red_02_DIFF", then "Tex/Tank_02_DIFF", then
                    // "Tex/Tank_a_02_DIFF".
                    string texturePath = path + prefix + name + suffix + baseName;
                    foreach (KeyValuePair<string, string> pair in this.correspondence)
                    {
                        if (!this.SetTexture(ref materials[i], texturePath + pair.Key, pair.Value))
                        {
                            string texturePath2 = path + prefix + name + baseName;

                            if (!this.SetTexture(ref materials[i], texturePath2 + pair.Key, pair.Value))
                            {
                                texturePath2 = path + prefix + name + "_a" + baseName;

                                this.SetTexture(ref materials[i], texturePath2 + pair.Key, pair.Value);
                            }
                        }
                    }
                }

                gameObject.renderer.materials = materials;
            }
        }

        /// <summary>
        /// Returns true when the material lacks the property, so the fallback chain stops at once
        /// for slots the shader does not have. It returns false only when the property exists but
        /// no Texture2D loads from the path.
        /// </summary>
        private bool SetTexture(ref Material material, string path, string materialProperty)
        {
            if (material.HasProperty(materialProperty))
            {
                Texture2D texture2D = UnityEngine.Resources.Load(path) as Texture2D;
                if (texture2D != null)
                {
                    material.SetTexture(materialProperty, texture2D);
                    return true;
                }

                return false;
            }

            return true;
        }
    }
}
