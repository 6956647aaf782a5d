// Stand-in for the R2API modding library, which no registry serves: a small working replacement of the parts the
// plug-in calls. Registries keep what is added, strings feed the game's Language, clones are real prefab copies.
using System;
using System.Collections.Generic;
using System.Reflection;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class ContentAddition
    {
        // Stand-in only: what was registered, for the host to read.
        public static readonly List<GameObject> bodies = new List<GameObject>(), masters = new List<GameObject>(), effects = new List<GameObject>(), projectiles = new List<GameObject>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static readonly List<Type> entityStates = new List<Type>();

        public static void AddBody(GameObject bodyPrefab) { bodies.Add(bodyPrefab); }
        public static void AddMaster(GameObject masterPrefab) { masters.Add(masterPrefab); }
        public static void AddEffect(GameObject effectPrefab) { effects.Add(effectPrefab); }
        public static void AddProjectile(GameObject projectilePrefab) { projectiles.Add(projectilePrefab); }
        public static void AddSkillDef(SkillDef skillDef) { skillDefs.Add(skillDef); }
        public static void AddSkillFamily(SkillFamily skillFamily) { skillFamilies.Add(skillFamily); }
        public static void AddSurvivorDef(SurvivorDef survivorDef) { survivors.Add(survivorDef); }
        public static void AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            wasAdded = !entityStates.Contains(typeof(T));
            if (wasAdded) entityStates.Add(typeof(T));
        }
    }

    public static class LanguageAPI
    {
        public const string PluginGUID = "com.bepis.r2api.language";
        public static void Add(string key, string value) { Language.strings[key] = value; }
    }

    public static class LoadoutAPI
    {
        public const string PluginGUID = "com.bepis.r2api.loadout";
        public struct SkinDefInfo
        {
            public string NameToken, Name;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
        }
        public static SkinDef CreateNewSkinDef(SkinDefInfo info)
        {
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = info.Name;
            skin.nameToken = info.NameToken;
            skin.rootObject = info.RootObject;
            skin.rendererInfos = info.RendererInfos;
            skin.meshReplacements = info.MeshReplacements;
            return skin;
        }
    }

    public static class PrefabAPI
    {
        public const string PluginGUID = "com.bepis.r2api.prefab";
        // The clone is an asset: it never runs, and only its copies come to life.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork)
        {
            GameObject clone = UnityEngine.Object.Copy(g, null, true);
            clone.name = nameToSet;
            return clone;
        }
    }

    public static class SoundAPI
    {
        public const string PluginGUID = "com.bepis.r2api.sound";
        public static class SoundBanks
        {
            // Stand-in only: the banks added.
            public static readonly List<byte[]> banks = new List<byte[]>();
            /// <summary>
            /// Returns the running count of banks added (1 for the first), where R2API returns the
            /// bank ID that the sound engine gives on loading.
            /// </summary>
            public static uint Add(byte[] bank)
            {
                banks.Add(bank);
                return (uint)banks.Count;
            }
        }
    }

    public static class RecalculateStatsAPI
    {
        public const string PluginGUID = "com.bepis.r2api.recalculatestats";
        public class StatHookEventArgs { public float armorAdd; }
        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public static event StatHookEventHandler GetStatCoefficients;

        // Called from CharacterBody.RecalculateStats once the base stats are set.
        internal static StatHookEventArgs Apply(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            if (GetStatCoefficients != null) GetStatCoefficients(body, args);
            return args;
        }
    }
}

namespace R2API.Networking
{
    public static class NetworkingAPI { public const string PluginGUID = "com.bepis.r2api.networking"; }
}

namespace R2API.Networking.Interfaces
{
    public interface INetMessage { }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { }
    }

    public static class Reflection
    {
        public static void SetFieldValue<TValue>(object instance, string fieldName, TValue value)
        {
            FieldInfo field = null;
            for (Type t = instance.GetType(); field == null; t = t.BaseType)
            {
                field = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(instance, value);
        }
    }
}
