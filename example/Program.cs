// The start: does the host's part on the stand-ins in stubs/. It loads the plug-in as BepInEx does,
// fills the game's body catalog, loads a language, then wears the skin whose index the command line
// gives and changes back to the default skin. Settings: BepInEx/config/com.alriVia.DorsaVo.cfg.
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaVo;
using RoR2;
using UnityEngine;

var skinIndex = args.Length > 0 ? int.Parse(args[0]) : 1;

new GameObject("BepInEx_Manager").AddComponent<DorsaVoPlugin>();

var commando = StandInContent.CommandoBody();
BodyCatalog.SetBodyPrefabs(commando);
BodyCatalog.availability.MakeAvailable();

var language = new Language(new Dictionary<string, string> { [StandInContent.DefaultSkinToken] = "Default" });
language.LoadStrings();

var model = commando.GetComponent<ModelLocator>().modelTransform.gameObject;
var skins = model.GetComponent<ModelSkinController>().skins;
Console.WriteLine("Commando skins:");
for (int i = 0; i < skins.Length; i++) Console.WriteLine($"  {i}: {language.GetString(skins[i].nameToken)}");

Wear(skins[skinIndex]);
Wear(skins[0]);

void Wear(SkinDef skin)
{
    var renderers = model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
    var baseRenderers = renderers.Where(renderer => renderer.transform.parent == model.transform).ToArray();
    string BoneCount() => string.Join("/", baseRenderers.Select(renderer => renderer.bones.Length).Distinct());
    var before = BoneCount();
    skin.Apply(model);
    Console.WriteLine($"Applied {language.GetString(skin.nameToken)}:");
    foreach (var i in new[] { 0, 3, 6 })
        Console.WriteLine($"  renderer {i}: mesh {renderers[i].sharedMesh.name}, material {renderers[i].sharedMaterial.name}");
    Console.WriteLine($"  bones of the {baseRenderers.Length} base renderers: {before} before, {BoneCount()} after");
    var dynamicBones = model.GetComponentsInChildren<DynamicBone>(true);
    foreach (var dynamicBone in dynamicBones) Console.WriteLine($"  DynamicBone with root bone {dynamicBone.m_Root.name} under {dynamicBone.m_Root.parent.name}");
    if (dynamicBones.Length == 0) Console.WriteLine("  no DynamicBone");
}
