// Stand-in for the game (a plain stand-in, not the game): the skin, model and catalog types that
// src/ calls, the language table, and the game's CommandoBody in plain form for the host's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;

        // The game prepares the skin here; the stand-in has nothing to prepare.
        private void Awake() { }

        /// <summary>Puts each mesh replacement's mesh and each renderer info's material on its renderer.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply(GameObject modelObject)
        {
            foreach (var info in rendererInfos) info.renderer.sharedMaterial = info.defaultMaterial;
            foreach (var replacement in meshReplacements)
                if (replacement.renderer is SkinnedMeshRenderer skinned) skinned.sharedMesh = replacement.mesh;
        }

        public struct GameObjectActivation { }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement { }

        public struct ProjectileGhostReplacement { }
    }

    public class UnlockableDef : ScriptableObject { }

    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos = Array.Empty<RendererInfo>();

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = Array.Empty<SkinDef>();
    }

    public enum BodyIndex { None = -1 }

    /// <summary>Runs its callbacks when made available, and again each time the host makes it available anew.</summary>
    public class ResourceAvailability
    {
        readonly List<Action> callbacks = new();
        bool available;

        public void CallWhenAvailable(Action callback)
        {
            callbacks.Add(callback);
            if (available) callback();
        }

        public void MakeAvailable()
        {
            available = true;
            foreach (var callback in callbacks.ToList()) callback();
        }
    }

    public static class BodyCatalog
    {
        static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

        public static readonly ResourceAvailability availability = new();
        public static SkinDef[][] skins = Array.Empty<SkinDef[]>();

        /// <summary>The host's part: the game fills its catalog with its bodies.</summary>
        public static void SetBodyPrefabs(params GameObject[] prefabs)
        {
            bodyPrefabs = prefabs;
            skins = new SkinDef[prefabs.Length][];
        }

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(prefab => prefab.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
    }

    /// <summary>One language: LoadStrings reloads its table from the strings it was given.</summary>
    public class Language
    {
        readonly IReadOnlyDictionary<string, string> source;
        readonly Dictionary<string, string> strings = new();

        public Language(IReadOnlyDictionary<string, string> source) => this.source = source;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            strings.Clear();
            foreach (var pair in source) strings[pair.Key] = pair.Value;
        }

        public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

        public string GetString(string token) => strings.TryGetValue(token, out var value) ? value : token;
    }

    /// <summary>The game's content in plain form, built anew on each call.</summary>
    public static class StandInContent
    {
        public const string DefaultSkinToken = "DEFAULT_SKIN";

        /// <summary>
        /// CommandoBody with a ModelLocator, and its model with a CharacterModel, seven base renderers
        /// directly under the model (guns at 0 and 3, the body at 6) sharing one bone list that lists
        /// parents first, an armature, and a ModelSkinController holding the default skin.
        /// </summary>
        public static GameObject CommandoBody()
        {
            var body = new GameObject("CommandoBody");
            var model = new GameObject("mdlCommandoDualies");
            model.transform.SetParent(body.transform, false);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;

            var renderers = new[] { "GunMesh.l", "Holster.l", "Belt", "GunMesh.r", "Holster.r", "Goggles", "CommandoMesh" }
                .Select(name => Child(name, model.transform).gameObject.AddComponent<SkinnedMeshRenderer>()).ToArray();

            var root = Child("ROOT", Child("CommandoArmature", model.transform));
            var bodyBone = Child("base", root);
            var pelvis = Child("pelvis", bodyBone);
            Child("calf.l", Child("thigh.l", pelvis));
            Child("calf.r", Child("thigh.r", pelvis));
            var chest = Child("chest", Child("stomach", bodyBone));
            Child("hand.l", Child("upper_arm.l", chest));
            Child("hand.r", Child("upper_arm.r", chest));
            Child("head", Child("neck", chest));
            Child("IKLegTarget.l", root);
            Child("IKLegTarget.r", root);
            var bones = root.gameObject.GetComponentsInChildren<Transform>(true);

            foreach (var renderer in renderers)
            {
                renderer.bones = bones;
                renderer.sharedMesh = new Mesh { name = renderer.name + "Default" };
                renderer.sharedMaterial = new Material { name = "mat" + renderer.name };
            }
            var characterModel = model.AddComponent<CharacterModel>();
            characterModel.baseRendererInfos = renderers.Select(renderer => new CharacterModel.RendererInfo
            {
                renderer = renderer,
                defaultMaterial = renderer.sharedMaterial,
                defaultShadowCastingMode = ShadowCastingMode.On
            }).ToArray();

            var defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
            defaultSkin.name = "skinCommandoDefault";
            defaultSkin.nameToken = DefaultSkinToken;
            defaultSkin.rootObject = model;
            defaultSkin.rendererInfos = characterModel.baseRendererInfos.ToArray();
            defaultSkin.meshReplacements = renderers.Select(renderer => new SkinDef.MeshReplacement { renderer = renderer, mesh = renderer.sharedMesh }).ToArray();
            model.AddComponent<ModelSkinController>().skins = new[] { defaultSkin };
            return body;
        }

        static Transform Child(string name, Transform parent)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent, false);
            return child;
        }
    }
}

namespace RoR2.ExpansionManagement
{
    public class ExpansionDef : ScriptableObject { }
}
