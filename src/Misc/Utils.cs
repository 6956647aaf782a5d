using R2API;
using RoR2;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Xerath.Misc
{
    /// <summary>
    /// Helpers that MainPlugin and Prefabs use to build materials, the skin, the lobby model and copied
    /// components.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// A new material on the game's standard shader, so the model is lit like every other body.
        /// </summary>
        public static Material InstantiateMaterial(Texture texture)
        {
            Material material = new Material(Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion());
            material.mainTexture = texture;
            return material;
        }

        public static LoadoutAPI.SkinDefInfo CreateNewSkinDefInfo(CharacterModel.RendererInfo[] baseRendererInfos, GameObject rootObject, string nameToken, string name, CharacterModel.RendererInfo[] rendererInfos)
        {
            // Each base renderer keeps its own mesh, so the skin leaves the model's shape as it was built.
            var meshReplacements = new SkinDef.MeshReplacement[baseRendererInfos.Length];
            for (int i = 0; i < baseRendererInfos.Length; i++)
            {
                SkinnedMeshRenderer skinned = baseRendererInfos[i].renderer as SkinnedMeshRenderer;
                meshReplacements[i] = new SkinDef.MeshReplacement
                {
                    renderer = baseRendererInfos[i].renderer,
                    mesh = skinned ? skinned.sharedMesh : null
                };
            }
            return new LoadoutAPI.SkinDefInfo
            {
                NameToken = nameToken,
                Name = name,
                RootObject = rootObject,
                RendererInfos = rendererInfos,
                MeshReplacements = meshReplacements
            };
        }

        /// <summary>
        /// The lobby shows a prefab copy of the model base, which carries the model and nothing of the body.
        /// </summary>
        public static GameObject NewDisplayModel(GameObject modelBase, string name)
        {
            return PrefabAPI.InstantiateClone(modelBase, name, false);
        }

        /// <summary>
        /// Adds a component of the original's type to the destination and copies the original's public field
        /// values into it.
        /// </summary>
        public static T CopyComponent<T>(T original, GameObject destination) where T : Component
        {
            System.Type type = original.GetType();
            Component copy = destination.AddComponent(type);
            foreach (FieldInfo field in type.GetFields())
            {
                field.SetValue(copy, field.GetValue(original));
            }
            return copy as T;
        }
    }
}
