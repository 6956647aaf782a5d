/*
 * Builds a new playable survivor when the plugin starts. It clones the Commando body prefab,
 * strips its visuals, puts a model from the asset bundle in their place, and registers the body,
 * the survivor, an AI master, the entity states and the skills with the game's content system.
 * Awake fixes the order: assets load first because CreatePrefab pulls the model, portrait and
 * icons from Assets.MainAssetBundle. CreatePrefab must finish before RegisterCharacter, which
 * reads the static characterPrefab and its ModelLocator. SkillSetup then replaces the inherited
 * GenericSkill components with four new single-variant skill families. Two extra SkillDefs are
 * kept out of families and stored in static fields on Special and XerathTPHandler.
 */
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using BepInEx;
using R2API;
using R2API.Utils;
using R2API.Networking;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using RoR2.Audio;
using RoR2.UI;
using RoR2;
using RoR2.Projectile;
using RoR2.Navigation;
using System.Runtime.CompilerServices;
using System;
using System.Linq;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using EntityStates;
using RoR2.Skills;
using static RoR2.ItemDisplayRuleSet;
using RoR2.HudOverlay;
using Xerath;
using Xerath.Misc;

#pragma warning disable 
namespace Xerath
{
    /// <summary>
    /// BepInEx loads each listed R2API module before this plugin, so the ContentAddition,
    /// LanguageAPI, LoadoutAPI and PrefabAPI calls below find their modules ready. The
    /// NetworkCompatibility attribute makes every player in a lobby run this mod at the same
    /// version.
    /// </summary>
    [BepInDependency("com.bepis.r2api.content_management")] // Apply changes
    [BepInDependency(LanguageAPI.PluginGUID)] // Apply strings
    [BepInDependency(LoadoutAPI.PluginGUID)] // Apply skins
    [BepInDependency(NetworkingAPI.PluginGUID)] // Apply networking
    [BepInDependency(PrefabAPI.PluginGUID)] // Apply networking
    [BepInDependency(SoundAPI.PluginGUID)] // Apply custom sounds
    [BepInDependency(RecalculateStatsAPI.PluginGUID)] // Apply custom stats
    [BepInPlugin(MODUID, MODNAME, "1.0.1")]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    public class MainPlugin : BaseUnityPlugin
    {
        // Base stuff
        public const string MODUID = "com.Garterio.Xerath";
        public const string MODNAME = "Xerath";
        /// <summary>
        /// The BepInPlugin attribute above uses its own "1.0.1" literal rather than this constant,
        /// so a version change has to edit both places.
        /// </summary>
        public const string VERSION = "1.0.1";
        public const string SURVIVORNAME = "Xerath";
        public const string SURVIVORNAMEKEY = "XERATH";

        // Character Settings
        public static GameObject characterPrefab;
        /// <summary>
        /// Channels are in the 0–1 range, and the three-argument constructor leaves alpha at 1. The
        /// same colour is used for CharacterBody.bodyColor and for the survivor's primaryColor.
        /// </summary>
        private static readonly Color characterColor = new Color(0.2902f, 0.70588f, 0.98431f);

        /// <summary>
        /// Each step depends on the ones before it: assets must be loaded before CreatePrefab reads
        /// the bundle, and characterPrefab must exist before RegisterCharacter builds the survivor,
        /// master and skills from it. Hooks are installed last, once the body is registered.
        /// </summary>
        private void Awake()
        {
            // Set asset des.
            Assets.PopulateAssets();
            // Prefab setup
            Prefabs.CreatePrefabs();
            // Create prefab
            CreatePrefab();
            // State register
            RegisterStates();
            // Character("Survivor") register
            RegisterCharacter();
            // Call hooks
            Hook.Hooks();
        }

        /// <summary>
        /// Starts from a full copy of the Commando body so that every gameplay component already
        /// exists, then only reassigns fields. Components that are added (CharacterModel,
        /// HurtBoxGroup, AimAnimator, FootstepHandler, skin controller) go on the bundle model,
        /// while the rest are fetched from the cloned root.
        /// </summary>
        internal static void CreatePrefab()
        {
            // Clone the commando prefab
            var commandoPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoBody.prefab").WaitForCompletion();

            // Instantiate a networked clone and set the name of the character
            characterPrefab = PrefabAPI.InstantiateClone(commandoPrefab, "XerathBody", true);
            // Adding the component to the prefab means every spawned instance of this body carries
            // its own handler.
            characterPrefab.AddComponent<XerathTPHandler>();
            // Needed for networking
            characterPrefab.GetComponent<NetworkIdentity>().localPlayerAuthority = true;

            // Mesh destroy
            UnityEngine.Object.Destroy(characterPrefab.transform.Find("ModelBase").gameObject);
            UnityEngine.Object.Destroy(characterPrefab.transform.Find("CameraPivot").gameObject);
            UnityEngine.Object.Destroy(characterPrefab.transform.Find("AimOrigin").gameObject);

            // New desc
            var model = Assets.MainAssetBundle.LoadAsset<GameObject>("xerath");

            // The true argument includes inactive children. Only renderers that also carry a
            // ChildLocator with at least one transform pair are changed; the others keep their
            // authored settings.
            foreach (LineRenderer lineRenderer in model.GetComponentsInChildren<LineRenderer>(true))
            {
                ChildLocator childLocator = lineRenderer.GetComponent<ChildLocator>();
                if (childLocator && childLocator.transformPairs.Length > 0)
                {
                    // The width is doubled, and LineBetweenTransforms gets two nodes: the
                    // renderer's own transform and the first pair's transform, so the line spans
                    // from one to the other.
                    lineRenderer.widthMultiplier = 2;
                    LineBetweenTransforms lineBetweenTransforms = lineRenderer.gameObject.AddComponent<LineBetweenTransforms>();
                    lineBetweenTransforms._transformNodes = new Transform[]
                    {
                        lineRenderer.transform,
                        childLocator.transformPairs[0].transform
                    };
                }
            }
            // The new root for the visuals sits 0.94 units below the body origin;
            // CharacterDirection and ModelLocator both point at it below.
            var ModelBase = new GameObject("ModelBase");
            ModelBase.transform.parent = characterPrefab.transform;
            ModelBase.transform.localPosition = new Vector3(0, -0.94f, 0);
            ModelBase.transform.localRotation = Quaternion.identity;
            ModelBase.transform.localScale = Vector3.one;

            // AimOrigin is parented to ModelBase, so with unit scales its height above the body
            // origin is −0.94 + 2.4 = 1.46. This transform becomes
            // CharacterBody.aimOriginTransform.
            var AimOrigin = new GameObject("AimOrigin");
            AimOrigin.transform.parent = ModelBase.transform;
            AimOrigin.transform.localPosition = new Vector3(0, 2.4f, 0f);
            AimOrigin.transform.localRotation = Quaternion.identity;
            AimOrigin.transform.localScale = Vector3.one;

            // The model sits at ModelBase's origin with a uniform 1.7 scale, so a point authored 1
            // unit up in the model ends up 1.7 units above ModelBase.
            Transform modelTransform = model.transform;
            modelTransform.parent = ModelBase.transform;
            modelTransform.localPosition = Vector3.zero;
            modelTransform.localScale = Vector3.one * 1.7f;
            modelTransform.localRotation = Quaternion.identity;

            // New direction
            CharacterDirection CharacterDir = characterPrefab.GetComponent<CharacterDirection>();
            CharacterDir.moveVector = Vector3.zero;
            CharacterDir.targetTransform = ModelBase.transform;
            CharacterDir.overrideAnimatorForwardTransform = null;
            CharacterDir.rootMotionAccumulator = null;
            CharacterDir.modelAnimator = model.GetComponentInChildren<Animator>();
            CharacterDir.driveFromRootRotation = false;
            // The animator is the first Animator found in the bundle model's hierarchy; a model
            // without one leaves modelAnimator null.
            CharacterDir.turnSpeed = 720f;

            // New body
            CharacterBody CharacterBody = characterPrefab.GetComponent<CharacterBody>();
            CharacterBody.name = "XerathBody";
            CharacterBody.baseNameToken = "XERATH_NAME";
            CharacterBody.subtitleNameToken = "XERATH_SUBTITLE";
            // This is a plain assignment, so any flags inherited from the Commando clone are
            // dropped and only ImmuneToExecutes remains.
            CharacterBody.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            CharacterBody.rootMotionInMainState = false;
            CharacterBody.mainRootSpeed = 0;
            CharacterBody.baseMaxHealth = 100;
            CharacterBody.levelMaxHealth = 35;
            CharacterBody.baseRegen = 1f;
            CharacterBody.levelRegen = 0.33f;
            CharacterBody.baseMaxShield = 0;
            CharacterBody.levelMaxShield = 0;
            CharacterBody.baseMoveSpeed = 7;
            CharacterBody.levelMoveSpeed = 0;
            CharacterBody.baseAcceleration = 110f;
            CharacterBody.baseJumpPower = 15f;
            CharacterBody.levelJumpPower = 0;
            CharacterBody.baseDamage = 12f;
            CharacterBody.levelDamage = 2.4f;
            CharacterBody.baseAttackSpeed = 1f;
            CharacterBody.levelAttackSpeed = 0;
            CharacterBody.baseCrit = 1f;
            CharacterBody.levelCrit = 0;
            CharacterBody.baseArmor = 0;
            CharacterBody.levelArmor = 0;
            CharacterBody.baseJumpCount = 1;
            CharacterBody.sprintingSpeedMultiplier = 1.45f;
            CharacterBody.wasLucky = false;
            CharacterBody.hideCrosshair = false;
            // This must point at the new AimOrigin, because the cloned one was scheduled for
            // destruction above.
            CharacterBody.aimOriginTransform = AimOrigin.transform;
            CharacterBody.hullClassification = HullClassification.Human;
            // The portrait uses the sprite's whole backing texture.
            CharacterBody.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;
            CharacterBody.isChampion = false;
            CharacterBody.currentVehicle = null;
            CharacterBody.skinIndex = 0;
            CharacterBody.bodyColor = characterColor;

            // New motor
            CharacterMotor CharacterMotor = characterPrefab.GetComponent<CharacterMotor>();
            CharacterMotor.walkSpeedPenaltyCoefficient = 1f;
            CharacterMotor.characterDirection = CharacterDir;
            CharacterMotor.muteWalkMotion = false;
            CharacterMotor.mass = 160f;
            CharacterMotor.airControl = 0.25f;
            CharacterMotor.disableAirControlUntilCollision = false;
            CharacterMotor.generateParametersOnAwake = true;

            // New input bank
            InputBankTest InputBank = characterPrefab.GetComponent<InputBankTest>();
            InputBank.moveVector = Vector3.zero;

            //Camera
            CameraTargetParams cameraParams = characterPrefab.GetComponent<CameraTargetParams>();
            CameraTargetParams commandoParams = commandoPrefab.GetComponent<CameraTargetParams>();
            cameraParams.cameraParams = commandoParams.cameraParams;
            cameraParams.cameraPivotTransform = null;
            cameraParams.recoil = Vector2.zero;
            cameraParams.dontRaycastToPivot = false;

            // Model locator
            ModelLocator modelLocator = characterPrefab.GetComponent<ModelLocator>();
            modelLocator.modelTransform = modelTransform;
            modelLocator.modelBaseTransform = ModelBase.transform;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.autoUpdateModelTransform = true;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.normalizeToFloor = false;
            modelLocator.preserveModel = false;

            // Character model
            ChildLocator characterChildLocator = model.GetComponent<ChildLocator>();
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            SkinnedMeshRenderer[] renderersSkin = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            // One RendererInfo is built per SkinnedMeshRenderer. Each default material comes from
            // Utils.InstantiateMaterial using that renderer's main texture, so the authored shader
            // is replaced while the texture is kept.
            List<CharacterModel.RendererInfo> rendererinfos = new List<CharacterModel.RendererInfo>();
            for (int i = 0; i < renderersSkin.Length; i++)
            {
                rendererinfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderersSkin[i],
                    defaultMaterial = Misc.Utils.InstantiateMaterial(renderersSkin[i].material.mainTexture),
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                });
            }

            // The same array serves as the CharacterModel base renderers and as the renderer list
            // of the default skin below.
            CharacterModel.RendererInfo[] rendererinfosSkin = rendererinfos.ToArray();

            characterModel.body = CharacterBody;
            characterModel.baseRendererInfos = rendererinfosSkin;
            characterModel.autoPopulateLightInfos = true;
            characterModel.invisibilityCount = 0;
            characterModel.temporaryOverlays = new List<TemporaryOverlay>();
            // The field is set by reflection through its string name, so renaming it in the game
            // breaks this silently. Indexing element 0 also requires the model to have at least
            // one SkinnedMeshRenderer, or this throws.
            Reflection.SetFieldValue(characterModel, "mainSkinnedMeshRenderer", renderersSkin[0]);
            //Write all the model settings to the class in the model object

            GameObject characterModelObject = modelTransform.gameObject;
            // characterModelObject is the bundle model itself, so this returns the CharacterModel
            // added a few lines above.
            CharacterModel model_CharacterModel = characterModelObject.GetComponent<CharacterModel>();
            ModelSkinController skinController = characterModelObject.AddComponent<ModelSkinController>();
            ChildLocator modelChildLocator = characterModelObject.GetComponent<ChildLocator>();
            LanguageAPI.Add("XERATHBODY_DEFAULT_SKIN_NAME", "Default");
            // The single default skin uses the renderer infos for both of the helper's renderer
            // arguments, with "base" as its identifier and the token registered just above as its
            // name.
            SkinDef skin0 = LoadoutAPI.CreateNewSkinDef(
                Misc.Utils.CreateNewSkinDefInfo(rendererinfosSkin,
                    characterModelObject,
                    "XERATHBODY_DEFAULT_SKIN_NAME",
                    "base",
                    rendererinfosSkin)
            );
            // With only one entry, the skinIndex of 0 set on the body selects this skin.
            skinController.skins = new SkinDef[]
            {
                skin0
            };
            // The starting health matches baseMaxHealth (100). The body reference is cleared here
            // rather than carried over from the clone.
            HealthComponent healthComponent = characterPrefab.GetComponent<HealthComponent>();
            healthComponent.health = CharacterBody.baseMaxHealth;
            healthComponent.shield = 0;
            healthComponent.barrier = 0;
            healthComponent.magnetiCharge = 0;
            healthComponent.body = null;
            healthComponent.dontShowHealthbar = false;
            healthComponent.globalDeathEventChanceCoefficient = 1f;

            Interactor interactor = characterPrefab.GetComponent<Interactor>();
            // Interactables farther than 3 units are out of reach for this body.
            interactor.maxInteractionDistance = 3;
            InteractionDriver interactionDriver = characterPrefab.GetComponent<InteractionDriver>();
            interactionDriver.highlightInteractor = true;

            SfxLocator sfxLocator = characterPrefab.GetComponent<SfxLocator>();
            // The assigned values are sound event names; empty strings replace whatever the
            // Commando clone had for those slots.
            sfxLocator.deathSound = "Play_ui_player_death";
            sfxLocator.barkSound = "";
            sfxLocator.openSound = "";
            sfxLocator.landingSound = "Play_char_land";
            sfxLocator.fallDamageSound = "Play_char_land_fall_damage";
            sfxLocator.aliveLoopStart = "";
            sfxLocator.aliveLoopStop = "";

            // The rigidbody is kinematic with gravity off, so physics does not move it;
            // KinematicCharacterMotor, wired below, drives position instead.
            Rigidbody rigidbody = characterPrefab.GetComponent<Rigidbody>();
            rigidbody.mass = 100f;
            rigidbody.drag = 0f;
            rigidbody.angularDrag = 0f;
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
            rigidbody.interpolation = RigidbodyInterpolation.None;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rigidbody.constraints = RigidbodyConstraints.None;

            // This is the collider from the bundle model, found through the model's ChildLocator;
            // it becomes both the motor capsule and the main hurtbox.
            CapsuleCollider capsuleCollider = characterChildLocator.FindChild("collider").GetComponent<CapsuleCollider>();
            capsuleCollider.isTrigger = false;
            capsuleCollider.material = null;

            // The kinematic motor must reference this body's own CharacterMotor, capsule and
            // rigidbody; leftover references to the destroyed Commando model would leave it
            // colliding with the wrong shape. Slopes up to 55 degrees count as stable ground.
            KinematicCharacterController.KinematicCharacterMotor kinematicMotor = characterPrefab.GetComponent<KinematicCharacterController.KinematicCharacterMotor>();
            kinematicMotor.CharacterController = CharacterMotor;
            kinematicMotor.Capsule = capsuleCollider;
            kinematicMotor.Rigidbody = rigidbody;
            kinematicMotor.DetectDiscreteCollisions = false;
            kinematicMotor.GroundDetectionExtraDistance = 0;
            kinematicMotor.MaxStepHeight = 0.2f;
            kinematicMotor.MinRequiredStepDepth = 0.1f;
            kinematicMotor.MaxStableSlopeAngle = 55f;
            kinematicMotor.MaxStableDistanceFromLedge = 0.5f;
            kinematicMotor.PreventSnappingOnLedges = false;
            kinematicMotor.MaxStableDenivelationAngle = 55f;
            kinematicMotor.RigidbodyInteractionType = KinematicCharacterController.RigidbodyInteractionType.None;
            kinematicMotor.PreserveAttachedRigidbodyMomentum = true;
            kinematicMotor.HasPlanarConstraint = false;
            kinematicMotor.PlanarConstraintAxis = Vector3.up;
            kinematicMotor.StepHandling = KinematicCharacterController.StepHandlingMethod.None;
            kinematicMotor.LedgeHandling = true;
            kinematicMotor.InteractiveRigidbodyHandling = true;
            kinematicMotor.SafeMovement = false;

            // The hurtbox group lives on the model, while its only hurtbox is on the collider's
            // object.
            HurtBoxGroup HurtBoxGroup = model.AddComponent<HurtBoxGroup>();

            HurtBox mainHurtbox = capsuleCollider.gameObject.AddComponent<HurtBox>();
            // The entityPrecise layer is set on the collider's GameObject, so the capsule used for
            // motor collision is on that layer too.
            mainHurtbox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            mainHurtbox.healthComponent = healthComponent;
            mainHurtbox.isBullseye = true;
            mainHurtbox.damageModifier = HurtBox.DamageModifier.Normal;
            mainHurtbox.hurtBoxGroup = HurtBoxGroup;
            // indexInGroup must equal the hurtbox's position in hurtBoxes (0 here). bullseyeCount
            // matches the single hurtbox flagged isBullseye.
            mainHurtbox.indexInGroup = 0;
            HurtBoxGroup.hurtBoxes = new HurtBox[]
            {
            mainHurtbox
            };
            HurtBoxGroup.mainHurtBox = mainHurtbox;
            HurtBoxGroup.bullseyeCount = 1;

            // Aim poses are clamped to −50..55 degrees of pitch and ±44 degrees of yaw; these
            // limits only shape the animation, not where attacks go.
            AimAnimator aimAnimator = model.AddComponent<AimAnimator>();
            aimAnimator.inputBank = InputBank;
            aimAnimator.directionComponent = CharacterDir;
            aimAnimator.pitchRangeMax = 55f;
            aimAnimator.pitchRangeMin = -50f;
            aimAnimator.yawRangeMin = -44.0f;
            aimAnimator.yawRangeMax = 44.0f;
            aimAnimator.pitchGiveupRange = 30f;
            aimAnimator.yawGiveupRange = 10f;
            aimAnimator.giveupDuration = 8f;

            FootstepHandler footstepHandler = model.AddComponent<FootstepHandler>();
            footstepHandler.baseFootstepString = "Play_player_footstep";
            footstepHandler.sprintFootstepOverrideString = "";
            footstepHandler.enableFootstepDust = true;
            // The dust prefab is loaded synchronously from the base game's common VFX.
            footstepHandler.footstepDustPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/GenericFootstepDust.prefab").WaitForCompletion();

            // GetComponent returns only the first EntityStateMachine on the object. If the clone
            // carries several (the skills below name Weapon, Slide and Body machines), only that
            // first one gets CharacterMain as its main state.
            EntityStateMachine stateMachine = CharacterBody.GetComponent<EntityStateMachine>();
            stateMachine.mainStateType = new SerializableEntityStateType(typeof(CharacterMain));

            var deathBehavior = characterPrefab.GetComponent<CharacterDeathBehavior>();
            // The death state runs on that same first state machine and uses Commando's
            // DeathState.
            deathBehavior.deathStateMachine = characterPrefab.GetComponent<EntityStateMachine>();
            deathBehavior.deathState = new SerializableEntityStateType(typeof(EntityStates.Commando.DeathState));

            // Registering the body last means the catalog receives the prefab only after every
            // component has been configured.
            ContentAddition.AddBody(characterPrefab);
        }

        /// <summary>
        /// Registers language tokens and the SurvivorDef, builds the skills, then clones an AI
        /// master that spawns this body. The survivor entry and the master both hold a reference to
        /// the same characterPrefab, so skill changes made afterwards still apply to them.
        /// </summary>
        private void RegisterCharacter()
        {
            // Character Strings
            string desc = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine
                + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine
                + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine
                + "<style=cSub>\r\n\r\n< ! > ";
            string outro = "..and so he left.";
            string outroFailure = "..and so he vanished.";

            LanguageAPI.Add("XERATH_NAME", "Xerath");
            LanguageAPI.Add("XERATH_DESCRIPTION", desc);
            LanguageAPI.Add("XERATH_SUBTITLE", "");
            LanguageAPI.Add("XERATH_OUTRO", outro);
            LanguageAPI.Add("XERATH_FAIL", outroFailure);

            // Survivor register
            var survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            // cachedName reuses the display-name token string.
            survivorDef.cachedName = "XERATH_NAME";
            survivorDef.unlockableDef = null;
            survivorDef.descriptionToken = "XERATH_DESCRIPTION";
            survivorDef.primaryColor = characterColor;
            survivorDef.bodyPrefab = characterPrefab;
            // The character-select display model is built from ModelBase, so it includes the model
            // together with its 0.94 offset.
            survivorDef.displayPrefab = Misc.Utils.NewDisplayModel(characterPrefab.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "XerathDisplay");
            survivorDef.outroFlavorToken = "XERATH_OUTRO";
            // The survivor's place in the selection list comes from this value relative to other
            // survivors' sort positions.
            survivorDef.desiredSortPosition = 0.2f;
            survivorDef.mainEndingEscapeFailureFlavorToken = "XERATH_FAIL";
            ContentAddition.AddSurvivorDef(survivorDef);

            // New master object
            SkillSetup();
            // The master is a networked clone of Commando's monster master, so it keeps that
            // master's other components and only its bodyPrefab is redirected.
            var commandoMaster = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/CommandoMonsterMaster.prefab").WaitForCompletion();
            GameObject characterMaster = PrefabAPI.InstantiateClone(commandoMaster, "XerathMaster", true);
            ContentAddition.AddMaster(characterMaster);

            // Give the CharacterMaster the correct settings
            CharacterMaster characterMasterComponent = characterMaster.GetComponent<CharacterMaster>();
            characterMasterComponent.bodyPrefab = characterPrefab;
        }

        /// <summary>
        /// Every entity state type referenced by a SkillDef or a state machine is registered here
        /// so the game can resolve it by type. The out result reporting whether registration
        /// succeeded is discarded.
        /// </summary>
        private void RegisterStates()
        {
            ContentAddition.AddEntityState<Primary>(out _);
            ContentAddition.AddEntityState<PrimaryCast>(out _);
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<SecondaryCast>(out _);
            ContentAddition.AddEntityState<Utility>(out _);
            ContentAddition.AddEntityState<Special>(out _);
            ContentAddition.AddEntityState<UltPrimary>(out _);
            ContentAddition.AddEntityState<CharacterMain>(out _);
            ContentAddition.AddEntityState<Teleport>(out _);
        }

        /// <summary>
        /// DestroyImmediate is needed here because Destroy would defer removal to the end of the
        /// frame. The Commando GenericSkills would then still be present alongside the new ones
        /// added in the same call, and GetComponents would see both. The setup order fills passive,
        /// primary, secondary, utility and special in turn.
        /// </summary>
        private void SkillSetup()
        {
            // Destroy existing skills (commando skills)
            foreach (GenericSkill obj in characterPrefab.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(obj);
            }

            PassiveSetup();
            PrimarySetup();
            SecondarySetup();
            UtilitySetup();
            SpecialSetup();
        }

        private void PassiveSetup()
        {
            // The passive is only display data on the SkillLocator: name, description and icon. No
            // state or stat is attached here.
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();

            LanguageAPI.Add("XERATH_PASSIVE_NAME", "Ascended Form");
            LanguageAPI.Add("XERATH_PASSIVE_DESCRIPTION", $"Xerath feeds on arcane power, becoming increasingly resilient to physical harm, granting him <style=cIsDamage>25%</style> of his <style=cIsDamage>damage</style> as bonus <style=cIsDamage>armor</style>.");

            skillLocator.passiveSkill.enabled = true;
            skillLocator.passiveSkill.skillNameToken = "XERATH_PASSIVE_NAME";
            skillLocator.passiveSkill.skillDescriptionToken = "XERATH_PASSIVE_DESCRIPTION";
            skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");
        }
        /// <summary>
        /// The main primary has 0 max stock and needs 0 stock. Since mustKeyPress is false, holding
        /// the button keeps re-entering Primary on the Weapon machine with no cooldown.
        /// </summary>
        private void PrimarySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("XERATH_M1", "Arcanopulse");
            LanguageAPI.Add("XERATH_M1_DESCRIPTION", $"Xerath fires a beam of energy in a line in the target direction that deals <style=cIsDamage>200-540% damage</style> to enemies hit. It can be charged to increase Arcanopulse's range and damage.");

            LanguageAPI.Add("XERATH_M1OVER", "Arcane Barrage");
            LanguageAPI.Add("XERATH_M1OVER_DESCRIPTION", $"Xerath calls down a blast of arcane energy that strike the target location, dealing <style=cIsDamage>800% damage</style> to enemies hit.");

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Primary));
            skillDef.activationStateMachineName = "Weapon";
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("primary");
            skillDef.skillDescriptionToken = "XERATH_M1_DESCRIPTION";
            skillDef.skillName = "XERATH_M1";
            skillDef.skillNameToken = "XERATH_M1";
            ContentAddition.AddSkillDef(skillDef);

            GenericSkill primarySkill = characterPrefab.AddComponent<GenericSkill>();
            skillLocator.primary = primarySkill;
            SkillFamily newPrimary = ScriptableObject.CreateInstance<SkillFamily>();

            newPrimary.variants = new SkillFamily.Variant[1];
            // The skillFamily property has no public setter, so the private _skillFamily field is
            // set by name. Reading it back through the property returns the same family, whose
            // single variant slot is filled next.
            Reflection.SetFieldValue(primarySkill, "_skillFamily", newPrimary);
            SkillFamily primaryFamily = primarySkill.skillFamily;

            primaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            ContentAddition.AddSkillFamily(primaryFamily);

            // The override primary holds 6 charges with rechargeStock 0 and interval 0, so stock
            // never refills over time. Because fullRestockOnAssign is true, assigning it as an
            // override grants the full 6 again. It is registered but put in no family; only
            // Special.primaryOverride holds it.
            SkillDef secondPrimary = ScriptableObject.CreateInstance<SkillDef>();
            secondPrimary.activationState = new SerializableEntityStateType(typeof(Xerath.UltPrimary));
            secondPrimary.activationStateMachineName = "Weapon";
            secondPrimary.baseMaxStock = 6;
            secondPrimary.baseRechargeInterval = 0f;
            secondPrimary.beginSkillCooldownOnSkillEnd = true;
            secondPrimary.canceledFromSprinting = false;
            secondPrimary.fullRestockOnAssign = true;
            secondPrimary.interruptPriority = InterruptPriority.Any;
            secondPrimary.isCombatSkill = true;
            secondPrimary.mustKeyPress = false;
            secondPrimary.cancelSprintingOnActivation = true;
            secondPrimary.rechargeStock = 0;
            secondPrimary.requiredStock = 1;
            secondPrimary.stockToConsume = 1;
            secondPrimary.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("primary2");
            secondPrimary.skillDescriptionToken = "XERATH_M1OVER_DESCRIPTION";
            secondPrimary.skillName = "XERATH_M1OVER";
            secondPrimary.skillNameToken = "XERATH_M1OVER";
            Special.primaryOverride = secondPrimary;
            ContentAddition.AddSkillDef(secondPrimary);
        }

        /// <summary>
        /// The secondary runs on the "Slide" state machine, separate from the "Weapon" machine used
        /// by the primary, so the two can be active at once.
        /// </summary>
        private void SecondarySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("XERATH_M2", "Eye of Destruction");
            LanguageAPI.Add("XERATH_M2_DESCRIPTION", $"Xerath casts down a blast of arcane energy that strikes the target location, dealing <style=cIsDamage>500% damage</style> and <style=cIsUtility>slows</style>.");

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            skillDef.activationStateMachineName = "Slide";
            skillDef.baseMaxStock = 1;
            // One charge with a 5-second recharge. Since beginSkillCooldownOnSkillEnd is true, the
            // 5 seconds count from when the Secondary state exits, not from when the key is
            // pressed.
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondary");
            skillDef.skillDescriptionToken = "XERATH_M2_DESCRIPTION";
            skillDef.skillName = "XERATH_M2";
            skillDef.skillNameToken = "XERATH_M2";
            ContentAddition.AddSkillDef(skillDef);

            GenericSkill secondarySkill = characterPrefab.AddComponent<GenericSkill>();
            skillLocator.secondary = secondarySkill;
            SkillFamily newSecondary = ScriptableObject.CreateInstance<SkillFamily>();

            newSecondary.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(secondarySkill, "_skillFamily", newSecondary);

            SkillFamily secondaryFamily = secondarySkill.skillFamily;
            secondaryFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(secondaryFamily);
        }

        /// <summary>
        /// The utility runs on the "Body" state machine, the same one used by the teleport override
        /// and the special. Entering one of these states replaces any other state running on that
        /// machine.
        /// </summary>
        private void UtilitySetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("XERATH_UTIL", "Shocking Orb");
            LanguageAPI.Add("XERATH_UTIL_DESCRIPTION", $"Xerath fires an orb of energy in the target direction that detonates on contact for <style=cIsDamage>400% damage</style> in a small area. If it hits terrain, Xerath can recast this ability to instantly <style=cIsDamage>teleport</style> to the hit location.");

            LanguageAPI.Add("XERATH_UTILTP", "Rematerialize");
            LanguageAPI.Add("XERATH_UTILTP_DESCRIPTION", $"Activate to instantly <style=cIsDamage>teleport</style> to the hit location.");

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Xerath.Utility));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 5f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility");
            skillDef.skillDescriptionToken = "XERATH_UTIL_DESCRIPTION";
            skillDef.skillName = "XERATH_UTIL";
            skillDef.skillNameToken = "XERATH_UTIL";
            // The keyword token adds the game's stun keyword panel to this skill's tooltip.
            skillDef.keywordTokens = new string[] { "KEYWORD_STUNNING" };
            ContentAddition.AddSkillDef(skillDef);

            GenericSkill utilitySkill = characterPrefab.AddComponent<GenericSkill>();
            skillLocator.utility = utilitySkill;
            SkillFamily newUtility = ScriptableObject.CreateInstance<SkillFamily>();

            newUtility.variants = new SkillFamily.Variant[1];
            Reflection.SetFieldValue(utilitySkill, "_skillFamily", newUtility);
            SkillFamily utilityFamily = utilitySkill.skillFamily;
            utilityFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            ContentAddition.AddSkillFamily(utilityFamily);

            // The teleport override has one charge that never recharges (interval 0, rechargeStock
            // 0). Because fullRestockOnAssign is true, each assignment grants a single use, and
            // being a non-combat skill it does not count as combat activity.
            SkillDef tpOverride = ScriptableObject.CreateInstance<SkillDef>();
            tpOverride.activationState = new SerializableEntityStateType(typeof(Xerath.Teleport));
            tpOverride.activationStateMachineName = "Body";
            tpOverride.baseMaxStock = 1;
            tpOverride.baseRechargeInterval = 0f;
            tpOverride.beginSkillCooldownOnSkillEnd = true;
            tpOverride.canceledFromSprinting = false;
            tpOverride.fullRestockOnAssign = true;
            tpOverride.interruptPriority = InterruptPriority.Any;
            tpOverride.isCombatSkill = false;
            tpOverride.mustKeyPress = true;
            tpOverride.cancelSprintingOnActivation = false;
            tpOverride.rechargeStock = 0;
            tpOverride.requiredStock = 1;
            tpOverride.stockToConsume = 1;
            tpOverride.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility2");
            tpOverride.skillDescriptionToken = "XERATH_UTILTP_DESCRIPTION";
            tpOverride.skillName = "XERATH_UTILTP";
            tpOverride.skillNameToken = "XERATH_UTILTP";
            // Stored only as a static on XerathTPHandler and registered with the content catalog;
            // no skill family includes it.
            XerathTPHandler.tpOverride = tpOverride;
            ContentAddition.AddSkillDef(tpOverride);
        }

        /// <summary>
        /// The special runs on the "Body" machine with one charge and an 8-second cooldown that
        /// starts when the Special state ends. Its family has a single variant, as with the other
        /// slots.
        /// </summary>
        private void SpecialSetup()
        {
            SkillLocator skillLocator = characterPrefab.GetComponent<SkillLocator>();
            LanguageAPI.Add("XERATH_SPEC", "Rite of the Arcane");
            LanguageAPI.Add("XERATH_SPEC_DESCRIPTION", $"Xerath channels for up to <style=cIsUtility>10s</style> gaining the ability to cast up to 5 arcane missiles that strike the target location, dealing <style=cIsDamage>800% damage</style> to enemies hit.");

            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.activationState = new SerializableEntityStateType(typeof(Xerath.Special));
            skillDef.activationStateMachineName = "Body";
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 8f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = false;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = true;
            skillDef.cancelSprintingOnActivation = false;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("special");
            skillDef.skillDescriptionToken = "XERATH_SPEC_DESCRIPTION";
            skillDef.skillName = "XERATH_SPEC";
            skillDef.skillNameToken = "XERATH_SPEC";
            ContentAddition.AddSkillDef(skillDef);

            GenericSkill specialSkill = characterPrefab.AddComponent<GenericSkill>();
            skillLocator.special = specialSkill;
            SkillFamily newSpecial = ScriptableObject.CreateInstance<SkillFamily>();
            newSpecial.variants = new SkillFamily.Variant[1];
            // The same reflection step as the other slots, because the family can only be attached
            // through the private _skillFamily field.
            Reflection.SetFieldValue(specialSkill, "_skillFamily", newSpecial);

            SkillFamily specialFamily = specialSkill.skillFamily;
            specialFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };
            // Each slot's family is registered after its variant is filled, so the catalog never
            // sees an empty variant entry.
            ContentAddition.AddSkillFamily(specialFamily);
        }

    }
}
#pragma warning restore 
