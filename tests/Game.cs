using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using DorsaVo;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaVo.Tests
{
    /// <summary>
    /// The plug-in keeps its state in statics, so it is started once for all tests: loaded as BepInEx
    /// loads it, with a cfg file in which the user turned the Lancer skin off, then the catalog made
    /// available with the game's CommandoBody.
    /// </summary>
    public class PluginFixture
    {
        public readonly string ConfigFile;
        public readonly GameObject StartModel;

        public PluginFixture()
        {
            Paths.ConfigPath = Directory.CreateTempSubdirectory("dorsavo-tests").FullName;
            ConfigFile = Path.Combine(Paths.ConfigPath, "com.alriVia.DorsaVo.cfg");
            File.WriteAllText(ConfigFile, "[Enable / Disable Lancer Skin]\nChoose true or false to enable or disable this skin = false\n");
            new GameObject("BepInEx_Manager").AddComponent<DorsaVoPlugin>();
            StartModel = Game.MakeCatalogAvailable();
        }
    }

    [CollectionDefinition("plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture> { }

    /// <summary>The host's part, as the game does it.</summary>
    public static class Game
    {
        /// <summary>The ten skins in SkinDef1..10 order, with their display names.</summary>
        public static SkinDef[] Ours => new[]
        {
            DorsaVoPlugin.SkinDef1, DorsaVoPlugin.SkinDef2, DorsaVoPlugin.SkinDef3, DorsaVoPlugin.SkinDef4, DorsaVoPlugin.SkinDef5,
            DorsaVoPlugin.SkinDef6, DorsaVoPlugin.SkinDef7, DorsaVoPlugin.SkinDef8, DorsaVoPlugin.SkinDef9, DorsaVoPlugin.SkinDef10,
        };

        /// <summary>Sets the settings, fills the catalog with a new CommandoBody and makes it available; gives its model.</summary>
        public static GameObject AddSkins(string weapon = "Default", bool alternateBody = false, bool lancer = true)
        {
            DorsaVoPlugin.chooseGun.Value = weapon;
            DorsaVoPlugin.enableBody.Value = alternateBody;
            DorsaVoPlugin.enableSkinLancer.Value = lancer;
            return MakeCatalogAvailable();
        }

        public static GameObject MakeCatalogAvailable()
        {
            var commando = StandInContent.CommandoBody();
            MakeCatalogAvailable(commando);
            return Model(commando);
        }

        public static GameObject Model(GameObject body) => body.GetComponent<ModelLocator>().modelTransform.gameObject;

        public static void MakeCatalogAvailable(params GameObject[] bodies)
        {
            BodyCatalog.SetBodyPrefabs(bodies);
            BodyCatalog.availability.MakeAvailable();
        }

        public static SkinDef[] Skins(GameObject model) => model.GetComponent<ModelSkinController>().skins;

        public static SkinnedMeshRenderer[] BaseRenderers(GameObject model) =>
            model.GetComponentsInChildren<SkinnedMeshRenderer>(true).Where(renderer => renderer.transform.parent == model.transform).ToArray();

        public static List<string> BoneNames(SkinnedMeshRenderer renderer) => renderer.bones.Select(bone => bone.name).ToList();

        public static T Asset<T>(string path) where T : UnityEngine.Object => AssetBundle.GetAllLoadedAssetBundles().Single().LoadAsset<T>(path);

        /// <summary>What the plug-in logs while the action runs.</summary>
        public static string LogOf(Action action)
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
