// Stand-in for the Unity engine (a plain stand-in, not the engine): the objects, components and
// asset loading that src/ and the host's part call, kept in memory. There are no frames, positions
// or rendering; Destroy takes effect at once instead of at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        bool destroyed;

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects can be copied in this stub, and any other Object fails the cast.
            // Unity also instantiates single components and assets.
            var copy = Copy((GameObject)(Object)original, parent);
            copy.name += "(Clone)";
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject source, Transform parent)
        {
            var copy = new GameObject(source.name);
            copy.transform.SetParent(parent, false);
            foreach (var component in source.components.Skip(1))
            {
                // Each component is a shallow copy, so its fields still point at the objects under
                // the original, for example bones or modelTransform. Unity remaps such references
                // to the matching objects inside the new copy.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            for (int i = 0; i < source.transform.childCount; i++) Copy(source.transform.GetChild(i).gameObject, copy.transform);
            return copy;
        }

        /// <summary>A destroyed GameObject leaves its parent, and it, its children and their components become null.</summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null, false);
                foreach (var component in gameObject.GetComponentsInChildren<Component>(true)) component.destroyed = component.gameObject.destroyed = true;
            }
            else if (obj is Component component) component.gameObject.components.Remove(component);
        }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a is null || b is null ? !(a ?? b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        internal static void Send(object target, string message) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
        }

        public Transform transform => (Transform)components[0];

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Sends Awake, then Start, as the engine does before the first frame.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            // Both messages run inside AddComponent here. Unity sends Awake at once but defers
            // Start until just before the component's first frame update.
            Send(component, "Awake");
            Send(component, "Start");
            return component;
        }

        /// <summary>Depth-first, parents first. The stand-in has no inactive objects.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>(components.OfType<T>());
            for (int i = 0; i < transform.childCount; i++) found.AddRange(transform.GetChild(i).gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new();

        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent is null ? 0 : parent.children.IndexOf(this);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        /// <summary>Sends Awake, as the engine does.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            Send(instance, "Awake");
            return instance;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = Array.Empty<Transform>();
        public Mesh sharedMesh { get; set; }
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public class Shader : Object { }

    public class Sprite : Object { }

    public class AnimationCurve { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Reads the plain-text placeholder bundle: one asset path a line. Lines indented under a
    /// .prefab path are its bones, two spaces a level, below a root named after the file.
    /// </summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loadedBundles = new();
        readonly Dictionary<string, (string path, List<string> bones)> listed = new();
        readonly Dictionary<string, Object> assets = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            List<string> bones = null;
            using var reader = new StreamReader(stream);
            for (string line; (line = reader.ReadLine()) != null;)
            {
                if (line.Trim().Length == 0) continue;
                if (char.IsWhiteSpace(line[0])) bones.Add(line);
                else bundle.listed[Key(line)] = (line.Trim(), bones = new List<string>());
            }
            loadedBundles.Add(bundle);
            return bundle;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loadedBundles;

        static string Key(string path) => path.Trim().Replace('\\', '/').ToLowerInvariant();

        /// <summary>The same path, in any case and with either slash, gives the same object; an unlisted one gives null.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            // Only the full listed path finds an asset in this stub. Unity also finds an asset by
            // its bare name.
            var key = Key(name);
            if (!listed.TryGetValue(key, out var entry)) return null;
            if (!assets.TryGetValue(key, out var asset))
            {
                var fileName = Path.GetFileNameWithoutExtension(entry.path.Replace('\\', '/'));
                asset = typeof(T) == typeof(GameObject) ? Prefab(fileName, entry.bones) : (Object)Activator.CreateInstance(typeof(T));
                asset.name = fileName;
                assets[key] = asset;
            }
            return asset as T;
        }

        static GameObject Prefab(string name, List<string> bones)
        {
            var root = new GameObject(name);
            var lastAtDepth = new List<Transform> { root.transform };
            foreach (var line in bones)
            {
                var depth = (line.Length - line.TrimStart().Length) / 2;
                var bone = new GameObject(line.Trim()).transform;
                bone.SetParent(lastAtDepth[depth - 1], false);
                lastAtDepth.RemoveRange(depth, lastAtDepth.Count - depth);
                lastAtDepth.Add(bone);
            }
            return root;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    /// <summary>The game's addressable content: each key gives one asset, named after the key's file, the same one every time.</summary>
    public static class Addressables
    {
        static readonly Dictionary<object, Object> assets = new();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object, new()
        {
            // Any key gives an asset here, made on the first request. Unity's Addressables fails
            // the operation for a key that no loaded catalog lists.
            if (!assets.TryGetValue(key, out var asset))
                assets[key] = asset = new T { name = System.IO.Path.GetFileNameWithoutExtension(key.ToString()) };
            return new AsyncOperationHandle<T>(asset as T);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public readonly struct AsyncOperationHandle<T>
    {
        readonly T result;

        public AsyncOperationHandle(T result) => this.result = result;

        public T WaitForCompletion() => result;
    }
}
