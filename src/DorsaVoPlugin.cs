/*
 * Adds up to ten extra skins to the CommandoBody character and attaches DynamicBone physics rigs
 * to any model that wears one of them. Start binds the config entries, loads an embedded asset
 * bundle, switches material shaders, builds two attachment templates, and hooks SkinDef.Apply and
 * Language.LoadStrings. Once the body catalog is ready, BodyCatalogInit builds each enabled
 * SkinDef and stores it in one of the slots SkinDef1 to SkinDef10. Whenever the game applies a
 * skin, SkinDefApply compares it with those slots. For one of these skins it attaches copies of
 * every template, splices base-model bones into the model's skinned renderers and records
 * everything in ModifiedObjects; for any other skin it undoes that record in reverse order. The
 * skin slots, the template list and ModifiedObjects are static state shared by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using BepInEx.Configuration;
using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RuneFoxMods;
using RoR2.ExpansionManagement;



namespace DorsaVo
{
    /// <summary>
    /// BepInEx loads this class as a plugin because it derives from BaseUnityPlugin and carries
    /// this attribute; the first argument is the identifier BepInEx uses to tell plugins apart and
    /// to name the plugin's config file, so changing it makes the plugin look like a different one.
    /// </summary>
    [BepInPlugin("com.alriVia.DorsaVo", "Risque Fem Commando ZX", "1.2.0")]
    public class DorsaVoPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Templates for the two attachments, created in AfterStart and also put into
        /// ModificationList; the apply path reads them only through that list and works on copies,
        /// so these objects never hold per-model instances.
        /// </summary>
        Modification ModButtPhy;
        Modification ModBreastPhy;

        /// <summary>
        /// Loop bound in BeforeStart; it equals the number of SkinDef slots below.
        /// </summary>
        public static int skinCount = 10;
        static GameObject LastModelObject;
        /// <summary>
        /// Attachment templates in the order AfterStart adds them. ApplySkinModifications walks
        /// this list in order for each model, so this is the order bones get spliced in and the
        /// reverse of the order they are taken out.
        /// </summary>
        static List<Modification> ModificationList = new List<Modification>();
        /// <summary>
        /// Model objects that currently carry this plugin's attachments, each mapped to the record
        /// needed to remove them. A present key is what stops SkinDefApply from attaching a second
        /// set; keys for models Unity has destroyed stay until RemoveInvalidModelObjects drops
        /// them.
        /// </summary>
        static Dictionary<GameObject, AppliedModifications> ModifiedObjects = new Dictionary<GameObject, AppliedModifications>();

        // Stuff:

        public static SkinDef SkinDef1 { get; private set; }
        /// <summary>
        /// Together with SkinDef1 above, these ten slots are filled by the matching *SkinAdded
        /// callbacks during BodyCatalogInit and are what SkinDefApply compares against. A skin
        /// turned off in the config is never built, so its slot stays null and can match no real
        /// SkinDef.
        /// </summary>
        public static SkinDef SkinDef2 { get; private set; }
        public static SkinDef SkinDef3 { get; private set; }
        public static SkinDef SkinDef4 { get; private set; }
        public static SkinDef SkinDef5 { get; private set; }
        public static SkinDef SkinDef6 { get; private set; }
        public static SkinDef SkinDef7 { get; private set; }
        public static SkinDef SkinDef8 { get; private set; }
        public static SkinDef SkinDef9 { get; private set; }
        public static SkinDef SkinDef10 { get; private set; }
        

        /// <summary>
        /// Detour body for SkinDef.Apply: orig is the game's implementation, self the skin being
        /// applied and modelObject the model receiving it. The outcome depends on whether self is
        /// one of this plugin's skins and whether the model is already in ModifiedObjects: ours and
        /// unknown attaches every template; ours and known does nothing, so switching between two
        /// of these skins keeps the existing rig; foreign and known tears the rig down; foreign and
        /// unknown changes nothing.
        /// </summary>
        private static void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
        {
            // The game's skin is applied first, so its mesh and material swaps are in place before
            // any bones are spliced into the renderers or cut out of them.
            orig(self, modelObject);
            // remove any null entries in the dictionary (optional)
            RemoveInvalidModelObjects();
            // see if this modelObject is already known about
            ModifiedObjects.TryGetValue(modelObject, out var appliedModifications);
            // Inside this try the model is added to ModifiedObjects before its attachments are
            // built, so if building throws partway the pieces already made are still recorded and
            // are torn down the next time a foreign skin is applied.
            try
            {
                // Reference comparison against the ten stored slots; an unfilled slot is null and
                // therefore never equal to the real SkinDef passed in.
                if (self != SkinDef1 && self != SkinDef2 && self != SkinDef3 && self != SkinDef4 && self  != SkinDef5 && self != SkinDef6 && self != SkinDef7 && self != SkinDef8 && self != SkinDef9 && self != SkinDef10)
                {
                    // this skin def is not one of this mod's skindefs, so apply default modifications
                    if (appliedModifications != null)
                    {
                        // this model already had a modification apply to it since it was in the dict, so clear them
                        ClearSkinModifications(modelObject, appliedModifications);

                    }
                    // Reached for every foreign skin; for a model that was never in the dictionary
                    // the model stays exactly as orig left it.
                    return;
                }
                // if this is reached, the skindef is one of this mod's skindefs

                if (appliedModifications == null)
                {
                    // Actually create the new AppliedModifications
                    var NewAppliedModifications = new AppliedModifications();

                    // Then add it to the dictionary
                    ModifiedObjects.Add(modelObject, NewAppliedModifications);

                    // And finally apply the modifications
                    ApplySkinModifications(modelObject, NewAppliedModifications);
                }
            }
            catch (Exception ex) // this generally should never happen, but its a safeguard to avoid ugly outcomes
            {
                // Failures are logged rather than rethrown, so the game's own skin application by
                // orig stands even when attaching or removing the rig fails.
                InstanceLogger.LogWarning("An error occured while adding accessories to a skin");
                InstanceLogger.LogError(ex);
            }
        }

        /// <summary>
        /// Drops dictionary entries whose GameObject has been destroyed, so dead keys do not
        /// accumulate across the session.
        /// </summary>
        private static void RemoveInvalidModelObjects()
        {
            // Unity overloads the bool conversion of GameObject so a destroyed object tests false
            // even though the key reference itself is not null. The ToList snapshot is needed
            // because removing from a Dictionary while enumerating its Keys would throw
            // InvalidOperationException.
            foreach (var modelObject in ModifiedObjects.Keys.Where(el => !el).ToList())
            {
                ModifiedObjects.Remove(modelObject);
            }
        }

        /// <summary>
        /// Undoes everything ApplySkinModifications did for one model, then forgets the model.
        /// Base-model attachments must come off in reverse because each recorded its boneIndex
        /// against the bone list as it stood after earlier insertions. Example: the first template
        /// inserts 6 bones at index 20, then the second inserts 4 at index 50; removing 50..53
        /// first leaves 20..25 valid, while removing 20..25 first would shift the second block to
        /// 44..47 and RemoveRange(50, 4) would cut the wrong bones.
        /// </summary>
        private static void ClearSkinModifications(GameObject modelObject, AppliedModifications modifications)
        {
            // these modifications need to be removed in the opposite order they were applied in, so pop them off
            while (modifications.BaseModelModifications.Count != 0)
            {
                // Pop yields the most recently inserted block first, which the index bookkeeping
                // above requires.
                var modification = modifications.BaseModelModifications.Pop();
                // Besides destroying the pieces, clearModification removes the same copy from
                // OtherModifications, so after this loop base-model copies are gone from both
                // collections.
                clearModification(modification, modelObject, modifications);
            }
            // no point popping here as full clear
            while (modifications.OtherModifications.Count != 0)
            {
                // The loop only ends because clearModification removes element 0 from
                // OtherModifications on every call; after the stack loop, what remains here are
                // the attachments that do not touch the base model.
                clearModification(modifications.OtherModifications[0], modelObject, modifications);
            }

            // finally remove the modelObject from the dictionary
            ModifiedObjects.Remove(modelObject);
        }

        /// <summary>
        /// Attaches a fresh copy of every template in ModificationList to the model and records
        /// each copy in modifications. The CharacterModel is looked up once and shared by all the
        /// copies, which each extend its baseRendererInfos.
        /// </summary>
        private static void ApplySkinModifications(GameObject modelObject, AppliedModifications modifications)
        {

            // A model without a CharacterModel yields null here, and ApplyModification then throws
            // when it resizes baseRendererInfos; SkinDefApply catches and logs that.
            var characterModel = modelObject.GetComponent<CharacterModel>();
            LastModelObject = modelObject;

            foreach (var modification in ModificationList)
            {
                // Copy gives each model its own Modification, so the instance, armature, bone
                // slice and collider fields written by ApplyModification belong to this model
                // alone, while the template's prefab and dynamicBoneData are shared read-only.
                ApplyModification(modelObject, characterModel, modification.Copy(), modifications);
            }



        }

        /// <summary>
        /// Attaches one modification to a model. It instantiates the prefab and, for base-model
        /// modifications, splices the new bones into the body's skinned renderers. It then adds a
        /// DynamicBone with its colliders and registers the new renderers with the CharacterModel.
        /// The created objects are written into the Modification, a copy made for this model.
        /// </summary>
        private static void ApplyModification(GameObject modelObject, CharacterModel characterModel, Modification modification, AppliedModifications modifications)
        {
            // link an attach point
            var originalParent = RuneFoxMods.Utils.FindChildInTree(modelObject.transform, modification.parentname);

            GameObject modModel;

            // Base-model attachments are instantiated straight under the named bone and their
            // bones go into the body's own renderers; the other kind are instantiated under the
            // model root and only move their armature under that bone.
            if (modification.affectsbasemodel == true)
            {
                modModel = GameObject.Instantiate(modification.prefab, originalParent, false); // false makes it so T pose is maintained

                // Prevents "(Clone)" from being appended to the object name.
                modModel.name = RuneFoxMods.Utils.RemoveCloneNaming(modModel.name);

                // Store the instance so we can remove it when we need to
                modification.instance = modModel;
                // In this branch the whole instance serves as the armature, so the DynamicBone
                // root search below starts from the instance and clearModification reaches the
                // same object through both fields.
                modification.inst_armature = modModel;

                // Add the modification's bones to the base model bone array
                var baseSkinRenderers = GetBaseSkinRenderers(modelObject);
                // The first direct-child renderer's bone list is taken as the list all
                // direct-child renderers share; if GetBaseSkinRenderers returns an empty array the
                // [0] index throws, which SkinDefApply catches and logs.
                var oldBoneArray = baseSkinRenderers[0].bones.ToList();
                // The new bones in depth-first order from the instance root, with any bone whose
                // name ends in _end left out.
                var NewBoneArray = BoneArrayBuilder(modification.instance.transform);
                // Insert position is right after the attach bone's subtree; see FindBoneInsertIndex.
                var IndexKeeper = FindBoneInsertIndex(originalParent, oldBoneArray);


                // The block goes immediately after the attach bone's whole subtree rather than at
                // the end, so every bone that already belonged to that subtree keeps its place.
                // Because a SkinnedMeshRenderer resolves each bone weight's index through this
                // array, where the block lands decides which Transform every later index names.
                oldBoneArray.InsertRange(IndexKeeper, NewBoneArray);
                
                // Apply this mods array indexes to its instance variables in said mod instance class.
                modification.boneIndex = IndexKeeper;
                // boneIndex and boneCount mark the slice clearModification cuts out later.
                // Example: an insert index of 37 with 5 new bones occupies positions 37 to 41, and
                // every older bone from 37 onward moves up by 5.
                modification.boneCount = NewBoneArray.Length;
                
                foreach (var renderer in baseSkinRenderers)
                {
                    // ToArray runs per renderer, so each gets its own array with the same
                    // contents; assigning the property is what makes the renderer use the new bone
                    // list.
                    renderer.bones = oldBoneArray.ToArray();
                }

                // The stack mirrors insertion order so ClearSkinModifications can pop the newest
                // slice first.
                modifications.BaseModelModifications.Push(modification);
            }

            else
            {
                // the modification is parented to the modelObject, then its armature is moved to the attach point
                modModel = GameObject.Instantiate(modification.prefab, modelObject.transform, false); // false makes it so T pose is maintained

                // Prevents "(Clone)" from being appended to the object name.
                modModel.name = RuneFoxMods.Utils.RemoveCloneNaming(modModel.name);

                // Store the instance so we can remove it when we need to
                modification.instance = modModel;

                // Depth-first search for the first object whose name contains armature in any
                // letter case; if nothing matches it returns null and SetParent below throws.
                var armature = GetArmature(modModel);
                // worldPositionStays false keeps the armature's local position, rotation and scale
                // from the prefab, so it sits relative to the attach bone the way it sat relative
                // to the prefab root.
                armature.transform.SetParent(originalParent, false);
                // Recorded separately because the armature now lives under the attach bone rather
                // than under the instance, so destroying the instance alone would leave it behind.
                modification.inst_armature = armature.gameObject;

            }
            modification.instance = modModel;




            // addcomponent this dynamicbone to the gameobject it corresponds to.
            var modDynamicBoneComponent = modification.instance.AddComponent<DynamicBone>();
            // Kept so clearModification can destroy the component; in both branches it sits on the
            // instance itself.
            modification.inst_dynamicBone = modDynamicBoneComponent;

            // The dynamicboneData class will house the dynamicbone datatypes.

            // colliders
            var instanceColliders = new List<DynamicBoneCollider>();
            // Each entry creates a new collider on one of the model's own bones, found by name
            // anywhere under the model root. The collider lists given in AfterStart are empty, so
            // with the current templates this loop adds nothing.
            foreach (var colliderData in modification.dynamicBoneData.m_Colliders)
            {
                // need to get the parent transform this component is attached to, then get the parents gameobject and addcomponent
                Transform colliderParent = RuneFoxMods.Utils.FindChildInTree(modelObject.transform, colliderData.m_parent_name);
                // The collider goes onto the model's bone, not onto the instance, which is why
                // clearModification has to destroy each collider on its own.
                var collider = colliderParent.gameObject.AddComponent<DynamicBoneCollider>();
                
                collider.m_Direction = colliderData.m_Direction;
                collider.m_Center = colliderData.m_Center;
                collider.m_Bound = colliderData.m_Bound;
                collider.m_Radius = colliderData.m_Radius;
                collider.m_Height = colliderData.m_Height;

                instanceColliders.Add(collider);

            }
            // Replaces the list reference inherited from the template through the shallow Copy, so
            // colliders recorded for one model never land in the template's list or another
            // model's.
            modification.inst_DB_colliders = instanceColliders;

            // The physics root is searched by name inside the instantiated armature, so
            // dynamicBoneData.m_Root must name a bone of the attachment prefab rather than one of
            // the body's.
            var sourceTransform = RuneFoxMods.Utils.FindChildInTree(modification.inst_armature.transform, modification.dynamicBoneData.m_Root);
            modDynamicBoneComponent.m_Root = sourceTransform;

            // The numeric settings and distribution curves are copied one-for-one from the shared
            // DynamicBoneData; a null curve is passed on unchanged.
            modDynamicBoneComponent.m_Damping = modification.dynamicBoneData.m_Damping;
            modDynamicBoneComponent.m_DampingDistrib = modification.dynamicBoneData.m_DampingDistrib;
            modDynamicBoneComponent.m_Elasticity = modification.dynamicBoneData.m_Elasticity;
            modDynamicBoneComponent.m_ElasticityDistrib = modification.dynamicBoneData.m_ElasticityDistrib;
            modDynamicBoneComponent.m_Stiffness = modification.dynamicBoneData.m_Stiffness;
            modDynamicBoneComponent.m_StiffnessDistrib = modification.dynamicBoneData.m_StiffnessDistrib;
            modDynamicBoneComponent.m_Inert = modification.dynamicBoneData.m_Inert;
            modDynamicBoneComponent.m_InertDistrib = modification.dynamicBoneData.m_InertDistrib;
            // Radius that bones will jiggle around in
            modDynamicBoneComponent.m_Radius = modification.dynamicBoneData.m_Radius;
            modDynamicBoneComponent.m_RadiusDistrib = modification.dynamicBoneData.m_RadiusDistrib;
            // Related to the end bones
            modDynamicBoneComponent.m_EndLength = modification.dynamicBoneData.m_EndLength;
            // Related to the end bones
            modDynamicBoneComponent.m_EndOffset = modification.dynamicBoneData.m_EndOffset;
            // Direction the bones are pulled in so they reach that equilibrium. 
            modDynamicBoneComponent.m_Gravity = modification.dynamicBoneData.m_Gravity;
            // Gravity and force are both copied as given; AfterStart supplies a slight downward
            // gravity and zero force for both templates.
            modDynamicBoneComponent.m_Force = modification.dynamicBoneData.m_Force;
            
            // Colliders that repel the bone from entering their space
            modDynamicBoneComponent.m_Colliders = instanceColliders;

            // A fresh list per component; exclusions are looked up below the physics root, so only
            // names inside that subtree can resolve.
            modDynamicBoneComponent.m_Exclusions = new List<Transform>();
            foreach (var exclude in modification.dynamicBoneData.m_Exclusions)
            {
                Transform exclude_transform = RuneFoxMods.Utils.FindChildInTree(sourceTransform, exclude);
                // An exclusion that cannot be found is logged and skipped, so one bad name does
                // not fail the whole attachment.
                if (exclude_transform != null) modDynamicBoneComponent.m_Exclusions.Add(exclude_transform); else Debug.Log("Tried to exclude a transform that could not be found");
            }
            modDynamicBoneComponent.m_FreezeAxis = modification.dynamicBoneData.m_FreezeAxis;








            // Every skinned renderer inside the instantiated prefab, inactive ones included; each
            // gets an entry in the CharacterModel's baseRendererInfos below.
            var characterModelRenderers = modModel.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            // the array needs to be resized to hold the new renderers
            Array.Resize(ref characterModel.baseRendererInfos, characterModel.baseRendererInfos.Length + characterModelRenderers.Length);

            // With no renderers the resize above adds zero slots and nothing more is written.
            if (characterModelRenderers.Length != 0)
            {
                // Counts down from the number of new renderers so that Length minus the counter
                // walks the freshly added tail slots from first to last. Example: 7 existing infos
                // and 2 renderers give a length of 9; counter 2 fills slot 7 with renderer 0, then
                // counter 1 fills slot 8 with renderer 1.
                var rendererIndexKeeper = characterModelRenderers.Length;
                foreach (var renderer in characterModelRenderers)
                {
                    // The renderer taken by index and the foreach variable are the same object on
                    // each pass, since both advance through the array in order, so defaultMaterial
                    // is that renderer's own shared material.
                    characterModel.baseRendererInfos[characterModel.baseRendererInfos.Length - rendererIndexKeeper] = new CharacterModel.RendererInfo
                    {
                        renderer = characterModelRenderers[characterModelRenderers.Length - rendererIndexKeeper],
                        ignoreOverlays = false,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,

                        defaultMaterial = renderer.sharedMaterial
                    };
                    rendererIndexKeeper = rendererIndexKeeper - 1;
                }
            }

            // Every attachment that completes lands in this list, base-model ones included, so the
            // list holds all of a model's attachments while the stack holds only the base-model
            // subset.
            modifications.OtherModifications.Add(modification);

        }

        /// <summary>
        /// Removes one attachment from a model: its colliders, its bone slice for base-model
        /// attachments, its DynamicBone, armature and instance, and finally its entry in
        /// OtherModifications. Base-model attachments must be cleared newest first, as
        /// ClearSkinModifications does, because the recorded slice position is used as is.
        /// </summary>
        private static void clearModification (Modification modification, GameObject modelObject, AppliedModifications modifications)
        {
            // added because this caused DynamicBoneColliders to be left behind
            
            foreach (var collider in modification.inst_DB_colliders)
            {
                // The colliders were added to the model's own bones, so destroying the instance
                // would not take them with it.
                Destroy(collider);
            }
            
            if (modification.affectsbasemodel == true)
            {
                var baseSkinRenderers = GetBaseSkinRenderers(modelObject);
                var NewBoneArray = baseSkinRenderers[0].bones.ToList();
                // Cuts out exactly the block ApplyModification inserted, provided every block
                // inserted after it has already been cut. Example: boneIndex 37 and boneCount 5
                // remove positions 37 to 41, and the bones above slide back down by 5.
                NewBoneArray.RemoveRange(modification.boneIndex, modification.boneCount);
                foreach (var renderer in baseSkinRenderers)
                {
                    // All direct-child renderers get the same shortened list, matching what
                    // ApplyModification gave them.
                    renderer.bones = NewBoneArray.ToArray();
                }
            }
            // Object.Destroy only schedules removal for the end of the frame; for base-model
            // attachments inst_armature and instance are the same object, so it is scheduled
            // twice.
            Destroy(modification.inst_dynamicBone);
            Destroy(modification.inst_armature);
            Destroy(modification.instance);

            // List.Remove compares by reference here, so it finds this exact copy; a false result
            // means the copy was never recorded and is only logged.
            var isRemoved = modifications.OtherModifications.Remove(modification);
            if (!isRemoved) InstanceLogger.LogError("Skin Modification was not removed");

        }

        private static int FindBoneIndex(Transform targetBone, List<Transform> BoneList)
        {
            if (targetBone.parent.name.Contains("Armature")) { return BoneList.Count; } else
            {
                var parent = targetBone.parent;
                var indexKeeper = targetBone.GetSiblingIndex();
                var siblingcount = parent.childCount;
                Transform nextBone;

                // If the bone is the last child of its common parent, find the index of its parent instead
                if (indexKeeper == siblingcount - 1)
                {
                    return FindBoneIndex(targetBone.parent, BoneList);
                }

                // If there is a bone AFTER the bone in hierarchy
                else
                {
                    nextBone = targetBone.parent.GetChild(indexKeeper + 1);
                    
                    var nextBoneIndex = BoneList.FindIndex(x => x == nextBone);
                    if (nextBoneIndex == -1)
                    {
                        FindBoneIndex(nextBone, BoneList);
                    }
                    return nextBoneIndex;
                }
            }
        }

        /// <summary>
        /// Returns the index in BoneList at which new bones should go so they follow the whole
        /// subtree of targetBone. It walks the list once, relying on each bone appearing after its
        /// parent, records for each bone whose parent was already seen whether it lies inside
        /// targetBone's subtree, and stops at the first bone after targetBone whose parent lies
        /// outside. Example: for [ROOT, B, T, C, G, S] where B's parent is ROOT, T's is B, C's is
        /// T, G's is C and S's is B, with T as target, ROOT, B and T are recorded false, C and G
        /// true, and S returns 5.
        /// </summary>
        private static int FindBoneInsertIndex(Transform targetBone, List<Transform> BoneList)
        {

            // Maps each visited bone to whether it descends from targetBone; a bone whose parent
            // was never recorded gets no entry.
            Dictionary<Transform, bool> relationships = new Dictionary<Transform, bool>();
            // Starts above every index of a list shorter than 100000 bones, so the early return
            // below cannot fire before targetBone is seen; in the example above, B at index 1 with
            // a false parent returns nothing because 1 is not greater than this value.
            var originalParentIndex = 99999;

            // For loop is used instead of foreach to increment iterations via an upwards count
            for (int i = 0; i < BoneList.Count; i = i + 1)
            {
                
                // Makes Code Readable
                var SubjectBone = BoneList[i];

                // The root bone is recorded as not belonging to the target bone
                if (SubjectBone.name == "ROOT") { relationships.Add(SubjectBone, false); continue; }

                // If subject bone is the target bone (where we wish to append to) then we need to set the index keeper to i, which is the current index
                if (SubjectBone == targetBone) { originalParentIndex = i; }

                // A parentless bone not named ROOT gives null here, and ContainsKey(null) below
                // throws ArgumentNullException.
                var SubjectsParent = SubjectBone.parent;

                // A direct child of the target bone is recorded as a match
                if (SubjectsParent == targetBone) {
                    // Direct children of targetBone start the true chain. Dictionary.Add throws
                    // ArgumentException if the same Transform appears twice in BoneList, and that
                    // exception reaches SkinDefApply's catch.
                    relationships.Add(SubjectBone, true); continue; }

                // look into the dictionary for matches!
                else
                {
                    // A parent without an entry was never visited or was itself skipped, so this
                    // bone is not recorded either, and neither is anything below it.
                    if (relationships.ContainsKey(SubjectsParent))
                    {
                        // A descendant of a descendant is a descendant, so a true parent passes
                        // true down.
                        if (relationships[SubjectsParent])
                        {
                            relationships.Add(SubjectBone, true);
                        }
                        else
                        {
                            // A bone whose parent lies outside the subtree; once past targetBone
                            // this is the first bone that does not belong to it, and the early
                            // return hands back its index. If the subtree runs to the end of the
                            // list the loop finishes and BoneList.Count is returned, so the new
                            // bones are appended.
                            relationships.Add(SubjectBone, false);

                            // Kill switch
                            // if bonelist index > the lowest index where targetbone was found, return here. i value is current index
                            if (i > originalParentIndex) { return i; }
                        }
                    }
                }
            }
            // just to ensure every path is taken
            return BoneList.Count;
        }

        /// <summary>
        /// Collects only the skinned renderers whose immediate parent is the model object;
        /// renderers nested deeper, such as those inside an attachment instantiated under a bone,
        /// are not included, so their bone arrays are never spliced.
        /// </summary>
        private static SkinnedMeshRenderer[] GetBaseSkinRenderers(GameObject modelObject)
        {
            // The true argument includes renderers on inactive objects, so a hidden body renderer
            // still gets the same bone list as the visible ones.
            var rendererArray = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            var rendererList = new List<SkinnedMeshRenderer>();

            foreach (var renderer in rendererArray)
            {
                // Direct-child test by Transform reference; a renderer under an intermediate
                // object fails it.
                if (renderer.transform.parent == modelObject.transform)
                {
                    rendererList.Add(renderer);
                }
            }

            return rendererList.ToArray();
        }

        /// <summary>
        /// Returns the attachment's bones depth-first from the given root: the root first, and each
        /// parent ahead of its children.
        /// </summary>
        private static Transform[] BoneArrayBuilder(Transform NewBoneRoot)
        {
            var boneList = new List<Transform>();
            BoneArrayBuilderHelper(NewBoneRoot, boneList);
            return boneList.ToArray();
            

        }

        private static void BoneArrayBuilderHelper(Transform parent, List<Transform> list)
        {
            // A node whose name ends in _end is left out of the list, but its children are still
            // visited, so bones below such a node are kept.
            if (!parent.name.EndsWith("_end")) list.Add(parent);

            for (int i = 0; i < parent.childCount; i++)
            {
                BoneArrayBuilderHelper(parent.GetChild(i), list);
            }
        }


        private static Transform GetArmature(GameObject obj)
        {
            return GetArmatureHelper(obj);
        }

        /// <summary>
        /// Pre-order, depth-first search returning the first object, starting with obj itself,
        /// whose name contains armature in any letter case; returns null when nothing matches.
        /// </summary>
        private static Transform GetArmatureHelper(GameObject obj)
        {
            if (obj.name.ToLower().Contains("armature")) 
            {
                return obj.transform;
            }

            for (int i = 0; i < obj.transform.childCount; i++)
            {
                var armature = GetArmatureHelper(obj.transform.GetChild(i).gameObject);
                // Unity's bool conversion treats a null Transform as false, so the search moves on
                // to the next child.
                if(armature) return armature;
            }

            return null;
        }

            // Configs:
            public static ConfigEntry<string> chooseGun { get; set; }
            /// <summary>
            /// All config entries are bound in Start and read later: the skin toggles, chooseGun
            /// and enableBody in BodyCatalogInit, and enableBody again in LanguageLoadStrings.
            /// </summary>
            public static ConfigEntry<bool> enableBody { get; set; }
            public static ConfigEntry<bool> enableSkinMonsoon { get; set; }
            public static ConfigEntry<bool> enableSkinLancer { get; set; }
            public static ConfigEntry<bool> enableSkinNova { get; set; }
            public static ConfigEntry<bool> enableSkinSavannah { get; set; }
            public static ConfigEntry<bool> enableSkinIvory { get; set; }
            public static ConfigEntry<bool> enableSkinShift { get; set; }
            public static ConfigEntry<bool> enableSkinVandal { get; set; }
            public static ConfigEntry<bool> enableSkinImpact { get; set; }
            public static ConfigEntry<bool> enableSkinCrane { get; set; }
            public static ConfigEntry<bool> enableSkinFocus { get; set; }


            /// <summary>
            /// Set in Start and again in BeforeStart; the static helpers reach the logger through
            /// it.
            /// </summary>
            internal static DorsaVoPlugin Instance { get; private set; }

            /// <summary>
            /// Null until Instance is set, so a log call made through it before Start throws
            /// NullReferenceException at the method call.
            /// </summary>
            internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;

            /// <summary>
            /// Loaded once in Start and read by ReplaceShaders, AfterStart, the Modification
            /// constructor and every skin builder, so all of those must run after the load.
            /// </summary>
            private static AssetBundle assetBundle;

            /// <summary>
            /// Unity calls Start once before the plugin's first frame. The order matters: config
            /// entries are bound before anything reads them, and the asset bundle is loaded before
            /// the catalog callback, ReplaceShaders and AfterStart can use it.
            /// </summary>
            private void Start()
            {


            // The value is compared case-sensitively against fixed names in BodyCatalogInit;
            // anything else, including a misspelling such as mp5k, selects the default gun mesh.
            chooseGun = Config.Bind(
                "Choose Weapon",                              // Config section
                "Type in the name of the weapon below",       // Key of this config
                "Default",                                    // Default value
                "Default / RSH-12 / PM-9 / PDW-57 / MP5K / FMG-9 / 7SO / PP2000 / MK23 SOCOM / CBJ-MS / K7 / Chicom CQB"); 


                // true loads the body mesh named Male and switches the skin names to the Two-Eight
                // suffix; false loads the Female mesh with the Six-Three suffix. It affects every
                // skin because all of them share one body mesh.
                enableBody = Config.Bind(
                "Enable Alternate Body Type",         // Config section
                "Choose true or false to enable or disable this body model (Affects all skins)",       // Key of this config
                false,                                    // Default value
                "True / False");


            // Each skin toggle is read once, when BodyCatalogInit builds the skins, so changing it
            // later does not add or remove a skin that is already registered.
            enableSkinSavannah = Config.Bind(
                "Enable / Disable Savannah Skin (Default)",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            // The section says Hornet while the skin built from this toggle is the Monsoon one,
            // whose display name LanguageLoadStrings sets to Hornet.
            enableSkinMonsoon = Config.Bind(
                "Enable / Disable Hornet Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinLancer = Config.Bind(
                "Enable / Disable Lancer Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinNova = Config.Bind(
                "Enable / Disable Nova Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinIvory = Config.Bind(
                "Enable / Disable Ivory Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinShift = Config.Bind(
                "Enable / Disable Shift Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinVandal = Config.Bind(
                "Enable / Disable Vandal Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinImpact = Config.Bind(
                "Enable / Disable Impact Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinCrane = Config.Bind(
                "Enable / Disable Crane Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");

            enableSkinFocus = Config.Bind(
                "Enable / Disable Focus Skin",         // Config section
                "Choose true or false to enable or disable this skin",       // Key of this config
                true,                                    // Default value
                "True / False");



            Instance = this;
                // BeforeStart hooks SkinDef.Apply before any of these skins exist, so the hook is
                // already active when the game first applies one.
                BeforeStart();

                // The bundle comes from a resource embedded in this assembly under this manifest
                // name, which must match the resource's name exactly.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DorsaVo.alriviadorsavo"))
                {
                    assetBundle = AssetBundle.LoadFromStream(assetStream);
                }

                // BodyCatalogInit needs BodyCatalog.FindBodyPrefab and BodyCatalog.skins, so it
                // waits until the catalog reports itself available.
                BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            
                // Hooks Language.LoadStrings so LanguageLoadStrings can set the skin display names
                // after the game has loaded its own strings.
                HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), (Action<Action<Language>, Language>)LanguageLoadStrings);
                // Needs the bundle loaded above; a material path missing from the bundle makes the
                // shader assignment throw, which stops Start before AfterStart runs.
                ReplaceShaders();
            
                // Builds the attachment templates; until it runs ModificationList is empty and
                // SkinDefApply would attach nothing.
                AfterStart();

            
                
            
            }
            /// <summary>
            /// Stores Instance and installs MonoMod detours on SkinDef.Apply that route the call
            /// through SkinDefApply, which receives the original method as orig; each Hook takes
            /// effect as soon as Apply() is called on it.
            /// </summary>
            private void BeforeStart()
            {
                Instance = this;
                for(int i = 0; i < skinCount; i++)
                {
                    new Hook(typeof(SkinDef).GetMethod("Apply"), (Action<Action<SkinDef, GameObject>, SkinDef, GameObject>)SkinDefApply).Apply();
                }
            }

            /// <summary>
            /// Creates the two attachment templates, gives each its DynamicBone settings and
            /// registers them in ModificationList. Both are base-model attachments, so their bones
            /// are spliced into the body renderers under the pelvis and chest bones respectively.
            /// </summary>
            private void AfterStart()
            {
            // Geometry
            ModButtPhy = new Modification("buttRoot.prefab", "pelvis", "CommandoBody", true, assetBundle);
            // Arguments are the prefab path inside the bundle, the model bone to attach under, a
            // body name the apply path does not read, the base-model flag and the bundle to load
            // from.
            ModBreastPhy = new Modification("breastRoot.prefab", "chest", "CommandoBody", true, assetBundle);




            // Dynamic Bones

            ModButtPhy.dynamicBoneData = new(
            "buttRoot",                 // Root
            0.139f,                     // Damping
            null,                       // Damping Distrib
            0.05f,                       // Elasticity
            null,                       // Elasticity Distrib
            0.759f,                     // Stiffness
            null,                       // Stiffness Distrib
            0.666f,                  // Inert
            null,                       // Inert Distrib
            0f,                       // Radius
            null,                       // Radius Distrib
            0f,                       // End Length
            new Vector3(0f, 0f, 0f),     // End Offset
            new Vector3(0f, -0.01f, 0f), // Gravity
            new Vector3(0f, 0f, 0f),       // Force
            new(),                      // Collider List
            new()                      // Exclusion List
            {
                "buttRoot",
            },
            DynamicBone.FreezeAxis.None // Freeze Axis
            );

            // Both templates share one layout: the root names the top bone inside the attachment
            // prefab, distribution curves are null, radius and end length are zero, gravity pulls
            // slightly downward, there are no colliders, and the root's own name is the only
            // exclusion. Values reach DynamicBone unchanged, so any tuning happens here.
            ModBreastPhy.dynamicBoneData = new(
            "breastRoot",                 // Root
            0.124f,                     // Damping
            null,                       // Damping Distrib
            0.05f,                       // Elasticity
            null,                       // Elasticity Distrib
            0.694f,                     // Stiffness
            null,                       // Stiffness Distrib
            0.501f,                  // Inert
            null,                       // Inert Distrib
            0f,                       // Radius
            null,                       // Radius Distrib
            0f,                       // End Length
            new Vector3(0f, 0f, 0f),     // End Offset
            new Vector3(0f, -0.01f, 0f), // Gravity
            new Vector3(0f, 0f, 0f),       // Force
            new(),                      // Collider List
            new()                      // Exclusion List
            {
                "breastRoot",
            },
            DynamicBone.FreezeAxis.None // Freeze Axis
            );



            // The adding order is the application order: the first template's bones are inserted
            // first and removed last.
            ModificationList.Add(ModButtPhy);
            ModificationList.Add(ModBreastPhy);

            
            }


            /// <summary>
            /// Points every listed bundle material at the game's HGStandard shader loaded through
            /// Addressables; the list covers the gun materials and each skin's body material used
            /// by the skin builders.
            /// </summary>
            private static void ReplaceShaders()
            {
                // The first argument is the Addressables key of the shader; every following string
                // is a material path inside the bundle, so a new skin material must be added here
                // as well.
                LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                "Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat",
                "Assets/Assets/Com/risque fem commando/default skin/matRisqueFemCom.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin arti/matRisqueFemDoppelArti.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin engi/matRisqueFemDoppelEngi.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin huntress/matRisqueFemDoppelHuntress.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin loader/matRisqueFemDoppelLoader.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin mercenary/matRisqueFemDoppelMerc.mat",
                "Assets/Assets/Com/risque fem commando/doppel skin railgunner/matRisqueFemDoppelRailgunner.mat",
                "Assets/Assets/Com/risque fem commando/misc/matGun7SO.mat",
                "Assets/Assets/Com/risque fem commando/misc/matGunUniversal2.mat",
                "Assets/Assets/Com/risque fem commando/matRisqueFemComMonsoon.mat",
                "Assets/Assets/Com/risque fem commando/matRisqueFemComLancer.mat",
                "Assets/Assets/Com/risque fem commando/matRisqueFemComNova.mat");
            }

            /// <summary>
            /// Holds every material whose shader was switched, keeping references to them after
            /// Start finishes.
            /// </summary>
            private static readonly List<Material> materialsWithRoRShader = new();

            /// <summary>
            /// Loads the shader once and assigns it to each material in turn; WaitForCompletion
            /// makes the load synchronous, so Start blocks until Addressables returns the shader.
            /// </summary>
            private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
            {
                var shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
                foreach (var materialPath in materialPaths)
                {
                    // LoadAsset returns null for a path that is not in the bundle, and the next
                    // line then throws NullReferenceException, ending the loop and the rest of
                    // Start.
                    var material = assetBundle.LoadAsset<Material>(materialPath);
                    material.shader = shader;
                    materialsWithRoRShader.Add(material);
                }
            }

            /// <summary>
            /// Detour body for Language.LoadStrings. After the original has loaded a language's
            /// strings, it sets display names for the ten skin name tokens, choosing the suffix
            /// from enableBody as it stands when that language loads.
            /// </summary>
            private static void LanguageLoadStrings(Action<Language> orig, Language self)
            {
                orig(self);
               // The tokens set in both branches are exactly the nameToken values the skin
               // builders assign, so a token changed there must be changed here too.
               if (enableBody.Value == false)
               {

                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NAME", "Savannah Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DA_NAME", "Ivory Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DE_NAME", "Shift Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DH_NAME", "Vandal Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DL_NAME", "Impact Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DM_NAME", "Crane Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DRG_NAME", "Focus Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_MONSOON_NAME", "Hornet Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_LANCER_NAME", "Lancer Six-Three");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NOVA_NAME", "Nova Six-Three");
                }
               else
               {
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NAME", "Savannah Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DA_NAME", "Ivory Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DE_NAME", "Shift Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DH_NAME", "Vandal Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DL_NAME", "Impact Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DM_NAME", "Crane Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DRG_NAME", "Focus Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_MONSOON_NAME", "Hornet Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_LANCER_NAME", "Lancer Two-Eight");
                    self.SetStringByToken("ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NOVA_NAME", "Nova Two-Eight");


            }
            }



            // for disabling known issues
            private static void Nothing(Action<SkinDef> orig, SkinDef self){}

        
            /// <summary>
            /// Runs once the body catalog is available. It picks the gun mesh and material from
            /// chooseGun and the body mesh from enableBody, then builds each enabled skin with
            /// those shared assets, all while SkinDef.Awake is replaced by an empty method.
            /// </summary>
            private static void BodyCatalogInit()
            {

            // SkinDef.Awake is non-public, so it is found through reflection with the NonPublic
            // and Instance binding flags.
            var HotfixSkinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            // ScriptableObject.CreateInstance calls Awake at once, before a skin builder has
            // filled in any fields; routing Awake to Nothing for the duration keeps it from
            // running on the half-built SkinDefs.
            HookEndpointManager.Add(HotfixSkinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

            Mesh gunMesh;
            Material gunMaterial;

            // Exact string match on the config value; each branch pairs a gun mesh with one of
            // three gun materials.
            if (chooseGun.Value == "MP5K")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/MP5K.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "FMG-9")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/FMG9.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "PDW-57")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/PDW-57.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "PM-9")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/PM-9.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "RSH-12")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/RSH-12.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "7SO")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/7SO.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGun7SO.mat");
            }
            else if (chooseGun.Value == "PP2000")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/PP2000.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }
            else if (chooseGun.Value == "MK23 SOCOM")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/MK23 SOCOM.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal2.mat");
            }
            else if (chooseGun.Value == "CBJ-MS")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/CBJ-MS.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal2.mat");
            }
            else if (chooseGun.Value == "K7")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/K7.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal2.mat");
            }
            else if (chooseGun.Value == "Chicom CQB")
            {
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/ChicomCQB.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal2.mat");
            }
            else 
            {
                // Reached for Default and for any value none of the branches above matched.
                gunMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/SP10.mesh");
                gunMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/misc/matGunUniversal.mat");
            }

            Mesh bodyMesh;
            // One body mesh is chosen here and used by every skin built below.
            if (enableBody.Value == true)
            {
                bodyMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/FC Body Male.mesh");
            }
            else
            {
                bodyMesh = assetBundle.LoadAsset<Mesh>("Assets/Assets/Com/risque fem commando/FC Body Female.mesh");
            }


                // Builders run in this order and each appends its skin to the end of the
                // controller's list, so a disabled skin simply leaves no entry and the later ones
                // take the following positions.
                if (enableSkinSavannah.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10Skin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinMonsoon.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_MonsoonSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinLancer.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_LancerSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinNova.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_NovaSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinIvory.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DASkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinShift.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DESkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinVandal.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DHSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinImpact.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DLSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinCrane.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DMSkin(gunMesh, gunMaterial, bodyMesh);
                if (enableSkinFocus.Value) AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DRGSkin(gunMesh, gunMaterial, bodyMesh);


            // Removes the empty Awake detour once all skins are built; the delegate passed here is
            // equal to the one passed to Add, which lets the detour be found.
            HookEndpointManager.Remove(HotfixSkinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

        }

        /// <summary>
        /// Records the built Savannah skin in SkinDef1, the slot SkinDefApply checks; bodyPrefab is
        /// not used.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10SkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef1 = skinDef;
        }

        /// <summary>
        /// Builds the Savannah skin and appends it to the CommandoBody's ModelSkinController and to
        /// BodyCatalog.skins. Renderers 0 and 3 of the model receive the gun mesh and material,
        /// renderer 6 the body mesh with this skin's own material. Any failure is logged and the
        /// skin is left out, so the remaining builders still run; the other nine builders follow
        /// the same pattern.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10Skin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10";
            try
            {
                // A missing body or component is reported and the skin is skipped without raising
                // an exception.
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                // A ModelLocator whose modelTransform is null throws here, and the generic catch
                // below reports it.
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                // Renderers in hierarchy order, inactive ones included; the skin relies on indices
                // 0, 3 and 6, so a model with fewer than seven renderers throws inside the
                // Renderer Infos step and is reported under that label.
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                // CreateInstance runs SkinDef.Awake immediately, which is why BodyCatalogInit
                // keeps Awake detoured while the builders run.
                var skin = ScriptableObject.CreateInstance<SkinDef>();

                // Each TryCatchThrow wraps a single assignment so that a failure reports the label
                // of the field that threw.
                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10Icon.png"));
                skin.name = SkinName;
                // The visible text for this token comes from LanguageLoadStrings.
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NAME";
                skin.rootObject = modelObject;

                // The body's first existing skin becomes this skin's only base skin; skins[0]
                // throws if the controller has no skins, and that is reported as Base Skins.
                TryCatchThrow($"Base Skins",() => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                // Renderers 0 and 3 get the selected gun material and renderer 6 gets this skin's
                // body material, which ReplaceShaders has already switched to the game shader.
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/default skin/matRisqueFemCom.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                // Meshes pair with renderers the same way: the chosen gun mesh on 0 and 3, the
                // chosen body mesh on 6.
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                // Empty arrays, not null, for the remaining replacement lists.
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                // Array.Resize allocates a new array and assigns it back to skinController.skins,
                // so the new skin goes into the final slot.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                // BodyCatalog.skins still refers to the body's old array after the resize, so the
                // entry at the body's index is replaced with the new array to keep both in step.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                // Reached only if every step above succeeded, so a skin that failed to build
                // leaves SkinDef1 null and SkinDefApply never treats anything as that skin.
                CommandoBodyRisqueFemCommandoSkinDefinition_SP10SkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                // FieldException carries the failing field's label as its message and the original
                // exception as InnerException.
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                // Any failure outside the wrapped fields, such as a null reference in the
                // unwrapped assignments or the catalog update.
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built Monsoon skin in SkinDef8 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_MonsoonSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef8 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; only the skin name, icon, name token, the
        /// Monsoon body material and the SkinDef8 slot differ.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_MonsoonSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_Monsoon";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets/SkinMods/DorsaVo/Icons/RisqueFemCommandoSkinDefinition_SP10_MonsoonIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_MONSOON_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/matRisqueFemComMonsoon.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_MonsoonSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built Lancer skin in SkinDef9 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_LancerSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef9 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; it differs in skin name, icon, name token,
        /// the Lancer body material and the SkinDef9 slot.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_LancerSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_Lancer";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets/SkinMods/DorsaVo/Icons/RisqueFemCommandoSkinDefinition_SP10_LancerIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_LANCER_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/matRisqueFemComLancer.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_LancerSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }




        /// <summary>
        /// Records the built Nova skin in SkinDef10 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_NovaSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef10 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder with the Nova name, icon, token and body
        /// material, stored in the SkinDef10 slot.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_NovaSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_Nova";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets/SkinMods/DorsaVo/Icons/RisqueFemCommandoSkinDefinition_SP10_NovaIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_NOVA_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/matRisqueFemComNova.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_NovaSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }







        /// <summary>
        /// Records the built DA skin, shown as Ivory, in SkinDef2 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DASkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef2 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// arti folder, and the result goes into SkinDef2.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DASkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DA";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DAIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DA_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin arti/matRisqueFemDoppelArti.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DASkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built DE skin, shown as Shift, in SkinDef3 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DESkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef3 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// engi folder, and the result goes into SkinDef3.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DESkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DE";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DEIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DE_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin engi/matRisqueFemDoppelEngi.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DESkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built DH skin, shown as Vandal, in SkinDef4 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DHSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef4 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// huntress folder, and the result goes into SkinDef4.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DHSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DH";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DHIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DH_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin huntress/matRisqueFemDoppelHuntress.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DHSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built DL skin, shown as Impact, in SkinDef5 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DLSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef5 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// loader folder, and the result goes into SkinDef5.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DLSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DL";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DLIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DL_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin loader/matRisqueFemDoppelLoader.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DLSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built DM skin, shown as Crane, in SkinDef6 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DMSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef6 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// mercenary folder, and the result goes into SkinDef6.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DMSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DM";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DMIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DM_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin mercenary/matRisqueFemDoppelMerc.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DMSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Records the built DRG skin, shown as Focus, in SkinDef7 for SkinDefApply.
        /// </summary>
        private static void CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DRGSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef7 = skinDef;
        }

        /// <summary>
        /// Same construction as the Savannah builder; the body material comes from the doppel skin
        /// railgunner folder, and the result goes into SkinDef7.
        /// </summary>
        private static void AddCommandoBodyRisqueFemCommandoSkinDefinition_SP10_DRGSkin(Mesh gunMesh, Material gunMaterial, Mesh bodyMesh)
        {
            const string BodyName = "CommandoBody";
            const string SkinName = "RisqueFemCommandoSkinDefinition_SP10_DRG";
            try
            {
                var bodyPrefab = BodyCatalog.FindBodyPrefab(BodyName);
                if (!bodyPrefab)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin because \"{BodyName}\" doesn't exist");
                    return;
                }
                var modelLocator = bodyPrefab.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelLocator)}\" component");
                    return;
                }
                var modelObject = modelLocator.modelTransform.gameObject;
                var skinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\" because it doesn't have \"{nameof(ModelSkinController)}\" component");
                    return;
                }
                var renderers = modelObject.GetComponentsInChildren<Renderer>(true);



                var skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow($"Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\DorsaVo\Icons\RisqueFemCommandoSkinDefinition_SP10_DRGIcon.png"));
                skin.name = SkinName;
                skin.nameToken = "ALRIVIA_SKIN_RISQUEFEMCOMMANDOSKINDEFINITION_SP10_DRG_NAME";
                skin.rootObject = modelObject;

                TryCatchThrow($"Base Skins", () => skin.baseSkins = new SkinDef[] { skinController.skins[0] });
                TryCatchThrow($"Unlockable Name", () => skin.unlockableDef = null);
                TryCatchThrow($"Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow($"Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = gunMaterial,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[3]
                    },
                    new CharacterModel.RendererInfo()
                    {
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/Com/risque fem commando/doppel skin railgunner/matRisqueFemDoppelRailgunner.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = gunMesh,
                        renderer = renderers[3]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = bodyMesh,
                        renderer = renderers[6]
                    }
                });
                TryCatchThrow($"Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow($"Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;

                CommandoBodyRisqueFemCommandoSkinDefinition_SP10_DRGSkinAdded(skin, bodyPrefab);
            }
            catch (FieldException e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{SkinName}\" skin to \"{BodyName}\"");
                InstanceLogger.LogError(e);
            }
        }



        /// <summary>
        /// Runs action and turns any exception it throws into a FieldException labelled with
        /// message, so the skin builder's first catch can name the field that failed; the original
        /// exception is kept as InnerException.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
            {
                try
                {
                    // A null action is skipped by the null-conditional call, so nothing is thrown
                    // for it.
                    action?.Invoke();
                }
                catch (Exception e)
                {
                    throw new FieldException(message, e);
                }
            }

        



        // Classes below this line...

        private class Modification
        {
            // Read-only/Local
            public string prefabpath;
            /// <summary>
            /// bodyname and prefabpath are only stored; the apply path reads parentname, prefab,
            /// affectsbasemodel and dynamicBoneData.
            /// </summary>
            public string bodyname;
            /// <summary>
            /// Name of the model bone the attachment goes under, searched anywhere below the model
            /// root.
            /// </summary>
            public string parentname;
            /// <summary>
            /// Loaded once in the constructor and shared by every copy; it is instantiated, never
            /// modified.
            /// </summary>
            public GameObject prefab;
            /// <summary>
            /// Chooses between splicing bones into the body renderers and only moving the armature,
            /// and decides whether the copy also goes onto the removal stack.
            /// </summary>
            public bool affectsbasemodel;
            /// <summary>
            /// Shared by reference between the template and all copies; ApplyModification only
            /// reads it.
            /// </summary>
            public DynamicBoneData dynamicBoneData;

            // Keepers
            public int boneIndex;
            /// <summary>
            /// boneIndex and boneCount give the position and length of this copy's slice in the
            /// body renderers' bone list, written when a base-model attachment is spliced in and
            /// used to cut the same slice out.
            /// </summary>
            public int boneCount;

            // Removal related
            public GameObject instance;
            /// <summary>
            /// Each model gets its own copy of the Modification, so these fields refer to the objects
            /// made for that model.
            /// </summary>
            public GameObject inst_armature;
            /// <summary>
            /// The component added to the instance, kept so clearModification can destroy it.
            /// </summary>
            public DynamicBone inst_dynamicBone;
            /// <summary>
            /// Starts as one list created for the template; ApplyModification gives each copy its
            /// own list before filling it.
            /// </summary>
            public List<DynamicBoneCollider> inst_DB_colliders = new List<DynamicBoneCollider>();


            // the constructor
            public Modification(string PrefabPath, string ParentName, string BodyName, bool AffectsBaseModel, AssetBundle assetBundle)
            {
                bodyname = BodyName;
                prefabpath = PrefabPath;
                parentname = ParentName;
                affectsbasemodel = AffectsBaseModel;

                // instance variables start
                prefab = assetBundle.LoadAsset<GameObject>(prefabpath);
                // A missing prefab is only logged; the template is still built, and Instantiate
                // throws later when one of these skins is applied.
                if (prefab == null)
                {
                    Debug.Log("Asset at " + PrefabPath + " was not loaded");
                }
                // instance variables end
            }

            /// <summary>
            /// MemberwiseClone is shallow: value fields are copied, while prefab, dynamicBoneData
            /// and the collider list are the same objects as in the template until
            /// ApplyModification replaces the list.
            /// </summary>
            public Modification Copy() { return (Modification)MemberwiseClone(); }
        
        }

        /// <summary>
        /// Per-model record of the attachments made by ApplySkinModifications, kept as the value in
        /// ModifiedObjects.
        /// </summary>
        private class AppliedModifications
        {
            /// <summary>
            /// Base-model attachments in insertion order; popping removes the newest first, which
            /// keeps their recorded bone slices valid.
            /// </summary>
            public Stack<Modification> BaseModelModifications = new Stack<Modification>();
            /// <summary>
            /// Every attachment of the model, base-model ones included; clearModification removes
            /// entries from here as it destroys them.
            /// </summary>
            public List<Modification> OtherModifications = new List<Modification>();

        }

        /// <summary>
        /// Settings copied onto a DynamicBone field for field, under the component's own names;
        /// bones are given by name because the real Transforms exist only after the prefab is
        /// instantiated.
        /// </summary>
        private class DynamicBoneData
        {
            public string m_Root;
            public float m_Damping;
            public AnimationCurve m_DampingDistrib;
            public float m_Elasticity;
            public AnimationCurve m_ElasticityDistrib;
            public float m_Stiffness;
            public AnimationCurve m_StiffnessDistrib;
            public float m_Inert;
            public AnimationCurve m_InertDistrib;
            public float m_Radius;
            public AnimationCurve m_RadiusDistrib;
            public float m_EndLength;
            public Vector3 m_EndOffset;
            public Vector3 m_Gravity;
            public Vector3 m_Force;
            public List<DynamicBoneColliderData> m_Colliders;
            public List<string> m_Exclusions;
            public DynamicBone.FreezeAxis m_FreezeAxis;

            /// <summary>
            /// Arguments follow the field order; the lists are stored by reference, not copied.
            /// </summary>
            public DynamicBoneData(
                string root,
                float damping,
                AnimationCurve damping_dist,
                float elasticity,
                AnimationCurve elasticity_dist,
                float stiffness,
                AnimationCurve stiffness_dist,
                float inert,
                AnimationCurve inert_dist,
                float radius,
                AnimationCurve radius_dist,
                float end_length,
                Vector3 end_offset,
                Vector3 gravity,
                Vector3 force, 
                List<DynamicBoneColliderData> colliders,
                List<string> exclusions, 
                DynamicBone.FreezeAxis freeze_axis
                )
            {
                m_Root = root;
                m_Damping = damping;
                m_DampingDistrib = damping_dist;
                m_Elasticity = elasticity;
                m_ElasticityDistrib = elasticity_dist;
                m_Stiffness = stiffness;
                m_StiffnessDistrib = stiffness_dist;
                m_Inert = inert;
                m_InertDistrib = inert_dist;
                m_Radius = radius;
                m_RadiusDistrib = radius_dist;
                m_EndLength = end_length;
                m_EndOffset = end_offset;
                m_Gravity = gravity;
                m_Force = force;
                m_Colliders = colliders;
                m_Exclusions = exclusions;
                m_FreezeAxis = freeze_axis;
            }
        }

        /// <summary>
        /// Settings for one DynamicBoneCollider, placed when an attachment is applied on a model
        /// bone found by m_parent_name under the model root.
        /// </summary>
        private class DynamicBoneColliderData
        {
            public string m_parent_name;
            public DynamicBoneCollider.Direction m_Direction;
            public Vector3 m_Center;
            public DynamicBoneCollider.Bound m_Bound;
            public float m_Radius;
            public float m_Height;

            public DynamicBoneColliderData(string parent_name, DynamicBoneCollider.Direction direction, Vector3 Center, DynamicBoneCollider.Bound bound, float radius, float height)
            {
                m_parent_name = parent_name;
                m_Direction = direction;
                m_Center = Center;
                m_Bound = bound;
                m_Radius = radius;
                m_Height = height;
            }
        }

    

        /// <summary>
        /// Marks an exception raised while setting one SkinDef field; Message holds the field label
        /// given to TryCatchThrow.
        /// </summary>
        private class FieldException : Exception
            {
                public FieldException(string message, Exception innerException) : base(message, innerException)
                {
                }
            }



        


        }
}
