// Replacement for RuneFoxMods.Utils (not served here): the two helpers that src/ calls.
using UnityEngine;

namespace RuneFoxMods
{
    public static class Utils
    {
        /// <summary>Depth-first, the root itself included; null when no transform has the name.</summary>
        public static Transform FindChildInTree(Transform root, string name)
        {
            if (root.name == name) return root;
            for (int i = 0; i < root.childCount; i++)
            {
                var found = FindChildInTree(root.GetChild(i), name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Drops the "(Clone)" that Instantiate appends.</summary>
        public static string RemoveCloneNaming(string name) => name.EndsWith("(Clone)") ? name[..^"(Clone)".Length] : name;
    }
}
