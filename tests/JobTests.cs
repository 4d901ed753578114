/*
 * Checks, one test per job, what the plug-in does to the game: the settings it writes and the
 * shader it gives its bundle materials, the ten skins it adds to the Commando and their order,
 * weapon and body choices, display names, bone splicing with dynamic bones, and undoing that
 * splice. Each test builds its models through the Game helpers and reads back the game objects the
 * plug-in changed. The tests share one plug-in instance through the "plugin" collection, so the
 * settings file and the start model are read as the plug-in left them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace DorsaVo.Tests
{
    /// <summary>One test a job, through the plug-in as the game joins it.</summary>
    [Collection("plugin")]
    public class JobTests
    {
        /// <summary>
        /// Folder prefix of the bundle's asset paths; the shared gun material is looked up under
        /// it.
        /// </summary>
        const string Assets = "Assets/Assets/Com/risque fem commando/";
        readonly PluginFixture plugin;

        public JobTests(PluginFixture plugin) => this.plugin = plugin;

        [Fact]
        public void Load_WritesTheTwelveSettingsAndGivesTheBundleMaterialsTheGameShader()
        {
            var cfg = File.ReadAllText(plugin.ConfigFile);
            // The pattern counts setting lines, meaning lines of the form "key = " that do not
            // start with a comment sign or a section header, so exactly twelve settings must be
            // written.
            Assert.Equal(12, Regex.Matches(cfg, @"^[^#\[\n]+ = ", RegexOptions.Multiline).Count);
            // The Lancer section keeps its default of true but holds false, which is why the start
            // model lacks the Lancer skin in DisabledSkin_IsNotAdded.
            Assert.Contains("[Enable / Disable Lancer Skin]\n\n## True / False\n# Default value: true\nChoose true or false to enable or disable this skin = false\n", cfg);

            // WaitForCompletion blocks until the game's own HGStandard shader is loaded, so it can
            // be compared by identity.
            var shader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
            using var bundle = new StreamReader(typeof(DorsaVoPlugin).Assembly.GetManifestResourceStream("DorsaVo.alriviadorsavo"));
            // The embedded bundle is read as text, and each line ending in ".mat" is taken as one
            // material path inside it.
            var materials = bundle.ReadToEnd().Split('\n').Where(line => line.EndsWith(".mat")).ToList();
            Assert.Equal(13, materials.Count);
            // Assert.Same requires the very shader instance the game loaded, not merely one with
            // the same name.
            Assert.All(materials, path => Assert.Same(shader, Game.Asset<Material>(path).shader));
        }

        [Fact]
        public void CatalogAvailable_AddsTheTenSkinsToTheCommando()
        {
            var model = Game.AddSkins();
            var skins = Game.Skins(model);
            var renderers = model.GetComponentsInChildren<Renderer>(true);
            var gunMaterial = Game.Asset<Material>(Assets + "misc/matGunUniversal.mat");

            // The skins array is the same instance the BodyCatalog stores for the Commando's body
            // index, not a copy.
            Assert.Same(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("CommandoBody"))]);
            var ours = Game.Ours;
            // Catalog order differs from Game.Ours order: after the default skin come Ours 0, 7,
            // 8, 9 and then 1 to 6.
            Assert.Equal(new[] { ours[0], ours[7], ours[8], ours[9], ours[1], ours[2], ours[3], ours[4], ours[5], ours[6] }, skins.Skip(1));
            Assert.All(skins.Skip(1), skin =>
            {
                // Each added skin has the default skin, and only it, as its base.
                Assert.Same(skins[0], Assert.Single(skin.baseSkins));
                Assert.NotNull(skin.icon);
                // Only renderers 0, 3 and 6 of the model are touched: the two gun renderers and
                // the body.
                Assert.Equal(new[] { renderers[0], renderers[3], renderers[6] }, skin.rendererInfos.Select(info => info.renderer));
                Assert.Equal(new[] { renderers[0], renderers[3], renderers[6] }, skin.meshReplacements.Select(replacement => replacement.renderer));
                Assert.Equal(new[] { gunMaterial, gunMaterial }, skin.rendererInfos.Take(2).Select(info => info.defaultMaterial));
                Assert.Equal(new[] { "SP10", "SP10", "FC Body Female" }, skin.meshReplacements.Select(replacement => replacement.mesh.name));
            });
            // The third renderer info carries each skin's own body material, listed here in
            // Game.Ours order.
            Assert.Equal(
                new[] { "matRisqueFemCom", "matRisqueFemDoppelArti", "matRisqueFemDoppelEngi", "matRisqueFemDoppelHuntress", "matRisqueFemDoppelLoader",
                        "matRisqueFemDoppelMerc", "matRisqueFemDoppelRailgunner", "matRisqueFemComMonsoon", "matRisqueFemComLancer", "matRisqueFemComNova" },
                ours.Select(skin => skin.rendererInfos[2].defaultMaterial.name));
        }

        /// <summary>
        /// A recognised weapon name gets its own mesh and material; an unknown one such as "mp5k"
        /// falls back to SP10 with matGunUniversal.
        /// </summary>
        [Theory]
        [InlineData("CBJ-MS", "CBJ-MS", "matGunUniversal2")]
        [InlineData("mp5k", "SP10", "matGunUniversal")]
        public void ChooseWeapon_NamedWeaponOrElseSP10OnTheGunRenderers(string setting, string mesh, string material)
        {
            var model = Game.AddSkins(weapon: setting);
            // Catalog skin 4 is one of the added skins, so applying it swaps both gun renderers.
            Game.Skins(model)[4].Apply(model);

            var renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (var gun in new[] { renderers[0], renderers[3] })
            {
                Assert.Equal(mesh, gun.sharedMesh.name);
                Assert.Equal(material, gun.sharedMaterial.name);
                Assert.Equal("HGStandard", gun.sharedMaterial.shader.name);
            }
        }

        /// <summary>
        /// The alternate-body setting picks the male mesh and the "Two-Eight" suffix; otherwise the
        /// female mesh and "Six-Three".
        /// </summary>
        [Theory]
        [InlineData(true, "FC Body Male", "Two-Eight")]
        [InlineData(false, "FC Body Female", "Six-Three")]
        public void AlternateBodyType_ChoosesTheBodyMeshAndNameSuffix(bool alternateBody, string mesh, string suffix)
        {
            var model = Game.AddSkins(alternateBody: alternateBody);
            // The language starts empty, so every name checked below comes from LoadStrings.
            var language = new Language(new Dictionary<string, string>());
            language.LoadStrings();

            Assert.All(Game.Skins(model).Skip(1), skin =>
            {
                Assert.Equal(mesh, skin.meshReplacements[2].mesh.name);
                Assert.EndsWith(" " + suffix, language.GetString(skin.nameToken));
            });
        }

        [Fact]
        public void DisabledSkin_IsNotAdded()
        {
            // The start model reflects the written settings: one default skin plus nine, with
            // Lancer disabled.
            var startSkins = Game.Skins(plugin.StartModel);
            Assert.Equal(1 + 9, startSkins.Length);
            Assert.DoesNotContain(startSkins, skin => skin.name.EndsWith("_Lancer"));

            var allSkins = Game.Skins(Game.AddSkins(lancer: true));
            Assert.Equal(1 + 10, allSkins.Length);
            Assert.Single(allSkins, skin => skin.name.EndsWith("_Lancer"));
        }

        [Fact]
        public void LoadStrings_GivesTheTenNameTokensTheirDisplayNames()
        {
            Game.AddSkins();
            // A string already present for the first token is replaced, since its expected name
            // below is still "Savannah".
            var language = new Language(new Dictionary<string, string> { [Game.Ours[0].nameToken] = "a name from the language file" });
            language.LoadStrings();

            Assert.Equal(
                new[] { "Savannah", "Ivory", "Shift", "Vandal", "Impact", "Crane", "Focus", "Hornet", "Lancer", "Nova" },
                Game.Ours.Select(skin => language.GetString(skin.nameToken).Replace(" Six-Three", "")));
        }

        [Fact]
        public void WearingOneOfTheSkins_SplicesBothBoneSetsWithDynamicBones()
        {
            var model = Game.AddSkins();
            var renderers = Game.BaseRenderers(model);
            var bonesBefore = renderers[0].bones.Length;

            Game.Ours[2].Apply(model);

            Assert.Equal("FC Body Female", renderers[6].sharedMesh.name);
            // Every base renderer gains exactly eight bones: a set of five and a set of three.
            Assert.All(renderers, renderer => Assert.Equal(bonesBefore + 5 + 3, renderer.bones.Length));
            var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
            Assert.Equal(new[] { "buttRoot", "breastRoot" }, dynamicBones.Select(bone => bone.m_Root.name));
            Assert.Equal(new[] { "pelvis", "chest" }, dynamicBones.Select(bone => bone.m_Root.parent.name));
        }

        [Fact]
        public void ChangingToAnotherSkin_TakesTheModificationsOff()
        {
            var model = Game.AddSkins();
            var renderers = Game.BaseRenderers(model);
            var original = renderers.Select(renderer => renderer.bones).ToArray();
            // A second, separate model wears a skin too, to show that undoing one model leaves the
            // other alone.
            var other = Game.Model(StandInContent.CommandoBody());
            Game.Ours[1].Apply(model);
            Game.Ours[1].Apply(other);
            var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
            // The added GameObjects and DynamicBone components are collected so their destruction
            // can be checked after the change.
            var added = dynamicBones.Select(bone => bone.gameObject).Concat<UnityEngine.Object>(dynamicBones).ToList();

            // Catalog skin 0 is the default skin, so applying it must undo the splice.
            Game.Skins(model)[0].Apply(model);

            Assert.Equal("CommandoMeshDefault", renderers[6].sharedMesh.name);
            for (int i = 0; i < renderers.Length; i++) Assert.Equal(original[i], renderers[i].bones);
            // Unity's overloaded == reports a destroyed object as null, which is why the check
            // uses == rather than a plain null assertion.
            Assert.All(added, obj => Assert.True(obj == null));
            Assert.Empty(model.GetComponentsInChildren<DynamicBone>(true));
            // Another model wearing one of the skins keeps its own.
            Assert.Equal(2, other.GetComponentsInChildren<DynamicBone>(true).Length);
            // The model is forgotten: wearing one of the skins again splices anew.
            Game.Ours[1].Apply(model);
            // Two dynamic bones again show that the model's earlier splice state was dropped.
            Assert.Equal(2, model.GetComponentsInChildren<DynamicBone>(true).Length);
        }

        [Fact]
        public void Failures_AreLoggedNotThrown()
        {
            var noController = StandInContent.CommandoBody();
            // This body keeps its ModelLocator but loses its ModelSkinController.
            UnityEngine.Object.Destroy(Game.Model(noController).GetComponent<ModelSkinController>());
            var fewRenderers = StandInContent.CommandoBody();
            var fewModel = Game.Model(fewRenderers);
            // Destroying renderer 6 leaves the model too few renderers for the skins' renderer
            // infos.
            UnityEngine.Object.Destroy(fewModel.GetComponentsInChildren<Renderer>(true)[6].gameObject);

            // Each body is paired with the warning text it must produce: a wrong name, no
            // ModelLocator, no ModelSkinController, or too few renderers.
            var cases = new (GameObject body, string warning)[]
            {
                (new GameObject("EngiBody"), "because \"CommandoBody\" doesn't exist"),
                (new GameObject("CommandoBody"), "because it doesn't have \"ModelLocator\" component"),
                (noController, "because it doesn't have \"ModelSkinController\" component"),
                (fewRenderers, "Field causing issue: Renderer Infos"),
            };
            foreach (var (body, warning) in cases)
                Assert.Equal(10, Regex.Matches(Game.LogOf(() => Game.MakeCatalogAvailable(body)), Regex.Escape(warning)).Count);
            // With every skin failing, the model keeps only its default skin.
            Assert.Single(Game.Skins(fewModel));

            // A model without base renderers makes the splice fail, and the error is logged
            // instead of thrown.
            var splicing = Game.LogOf(() => Game.Ours[0].Apply(new GameObject("a model without base renderers")));
            Assert.Contains("An error occured while adding accessories to a skin", splicing);
        }
    }
}
