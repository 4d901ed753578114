/*
 * Checks the splice rules that wearing and changing skins depend on: where the two added bone sets
 * are placed in each renderer's bone list, how their dynamic bones are configured, and that
 * wearing is idempotent. Skins are applied through the Game helpers, and the results are read from
 * the renderers and DynamicBone components.
 */
using System.Linq;
using RoR2;
using RuneFoxMods;
using UnityEngine;
using Xunit;

namespace DorsaVo.Tests
{
    /// <summary>The rules that wearing and changing skins rest on.</summary>
    [Collection("plugin")]
    public class RuleTests
    {
        /// <summary>
        /// The fixture is requested only so the plug-in is loaded before any test runs.
        /// </summary>
        public RuleTests(PluginFixture plugin) { }

        [Fact]
        public void Splice_PutsEachBoneSetRightAfterItsSubtreeAndSetsTheDynamicBoneFromItsData()
        {
            var model = Game.AddSkins();
            var renderers = Game.BaseRenderers(model);
            var expected = Game.BoneNames(renderers[0]);
            // The five butt bones go right before "stomach", meaning straight after the pelvis
            // subtree.
            expected.InsertRange(expected.IndexOf("stomach"), new[] { "buttRoot", "butt.l", "butt.l.001", "butt.r", "butt.r.001" });
            // The three breast bones go right before "IKLegTarget.l", after the chest subtree.
            expected.InsertRange(expected.IndexOf("IKLegTarget.l"), new[] { "breastRoot", "breast.l", "breast.r" });

            Game.Ours[9].Apply(model);

            Assert.All(renderers, renderer => Assert.Equal(expected, Game.BoneNames(renderer)));
            // The first renderer's bone at the expected buttRoot index must be parented to the
            // model's pelvis.
            var butt = renderers[0].bones[expected.IndexOf("buttRoot")];
            Assert.Same(Utils.FindChildInTree(model.transform, "pelvis"), butt.parent);
            Assert.Same(Utils.FindChildInTree(model.transform, "chest"), renderers[0].bones[expected.IndexOf("breastRoot")].parent);

            var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
            // Damping, stiffness and inertia differ per set: 0.139, 0.759 and 0.666 for the butt,
            // 0.124, 0.694 and 0.501 for the breasts.
            Assert.Equal(
                new[] { ("buttRoot", 0.139f, 0.759f, 0.666f), ("breastRoot", 0.124f, 0.694f, 0.501f) },
                dynamicBones.Select(bone => (bone.m_Root.name, bone.m_Damping, bone.m_Stiffness, bone.m_Inert)));
            Assert.Same(butt, dynamicBones[0].m_Root);
            Assert.All(dynamicBones, bone =>
            {
                // Each dynamic bone excludes only its own root, so the root itself stays still.
                Assert.Same(bone.m_Root, Assert.Single(bone.m_Exclusions));
                Assert.Empty(bone.m_Colliders);
                Assert.Equal((0.05f, 0f, 0f, -0.01f), (bone.m_Elasticity, bone.m_Radius, bone.m_EndLength, bone.m_Gravity.y));
                Assert.Equal(DynamicBone.FreezeAxis.None, bone.m_FreezeAxis);
            });
        }

        [Fact]
        public void Wearing_TwiceOrTwoInTurnLeavesOneSet_AndAForeignSkinOnAnUnwornModelChangesNoBones()
        {
            var model = Game.AddSkins();
            var renderers = Game.BaseRenderers(model);
            Game.Ours[0].Apply(model);
            var once = renderers.Select(Game.BoneNames).ToList();

            // Wearing the same skin again and then another added skin must not splice a second
            // time.
            Game.Ours[0].Apply(model);
            Game.Ours[4].Apply(model);

            Assert.Equal(once, renderers.Select(Game.BoneNames));
            Assert.Equal(2, model.GetComponentsInChildren<DynamicBone>(true).Length);

            var unworn = Game.AddSkins();
            var unwornRenderers = Game.BaseRenderers(unworn);
            var bones = unwornRenderers.Select(renderer => renderer.bones).ToList();
            // The default skin applied to a model that never wore an added skin leaves every bone
            // array unchanged.
            Game.Skins(unworn)[0].Apply(unworn);
            Assert.Equal(bones, unwornRenderers.Select(renderer => renderer.bones));
        }
    }
}
