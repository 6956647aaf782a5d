// Stand-in for the game (RoR2, EntityStates and the libraries it ships: KinematicCharacterController,
// ThreeEyedGames, HG): a plain model of the parts the plug-in uses. Attacks, projectiles, effects, animations
// and camera changes print a line of what they were given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EntityStates;
using KinematicCharacterController;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

namespace RoR2
{
    public enum HullClassification { Human }
    public enum TeamIndex { Player }
    public enum EffectIndex { Invalid = -1 }
    public enum DamageColorIndex { Default }
    public enum AttackerFiltering { Default, NeverHitSelf }
    [Flags] public enum DamageType { Generic = 0, Stun1s = 1 << 5, SlowOnHit = 1 << 8 }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask { get { return 1 << intVal; } }
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 10 }, world = new LayerIndex { intVal = 11 };
    }

    public static class Util
    {
        /// <summary>
        /// The fixed seed makes every crit roll repeat from run to run, unlike the game's rolls.
        /// </summary>
        static readonly System.Random random = new System.Random(1);
        public static bool CheckRoll(float percent) { return random.NextDouble() * 100 < percent; }
        public static float Remap(float value, float inMin, float inMax, float outMin, float outMax) { return outMin + (value - inMin) / (inMax - inMin) * (outMax - outMin); }
        /// <summary>
        /// There is no zero-length check here, unlike the game's version, which returns the
        /// identity rotation for a zero vector.
        /// </summary>
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) { return Quaternion.LookRotation(forward); }
        internal static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static string GetString(string token) { string s; return strings.TryGetValue(token, out s) ? s : token; }
    }

    public class ChildLocator : MonoBehaviour
    {
        public struct NameTransformPair { public string name; public Transform transform; }
        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) { return transformPairs.FirstOrDefault(p => p.name == childName).transform; }
    }

    public class CharacterBody : MonoBehaviour
    {
        public enum BodyFlags { None, ImmuneToExecutes }
        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield, baseMoveSpeed, levelMoveSpeed,
            baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage, baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit,
            baseArmor, levelArmor, sprintingSpeedMultiplier;
        public int baseJumpCount;
        public uint skinIndex;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public Object currentVehicle;
        public Color bodyColor;
        public float level = 1, maxHealth, damage, attackSpeed, crit, armor, moveSpeed;
        /// <summary>
        /// Always true in this stub; in the game it depends on network authority.
        /// </summary>
        public bool hasEffectiveAuthority { get { return true; } }
        public Vector3 footPosition { get { return transform.position + Vector3.down * (GetComponent<KinematicCharacterMotor>().Capsule.height / 2); } }

        void Start() { RecalculateStats(); }
        // Base values plus growth per level past the first, then the stat hook's additions.
        public void RecalculateStats()
        {
            float levels = level - 1;
            maxHealth = baseMaxHealth + levelMaxHealth * levels;
            damage = baseDamage + levelDamage * levels;
            attackSpeed = baseAttackSpeed + levelAttackSpeed * levels;
            crit = baseCrit + levelCrit * levels;
            moveSpeed = baseMoveSpeed + levelMoveSpeed * levels;
            armor = baseArmor + levelArmor * levels + R2API.RecalculateStatsAPI.Apply(this).armorAdd;
        }
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public RootMotionAccumulator rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed;
    }
    public class RootMotionAccumulator : MonoBehaviour { }

    public class CharacterMotor : MonoBehaviour
    {
        public float walkSpeedPenaltyCoefficient, mass, airControl;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake;
        public KinematicCharacterMotor Motor { get { return GetComponent<KinematicCharacterMotor>(); } }
        public bool isGrounded
        {
            // A short world raycast below the feet stands in for the game's check, which reads the
            // motor's grounding status.
            get { RaycastHit hit; return Physics.Raycast(new Ray(GetComponent<CharacterBody>().footPosition + Vector3.up * 0.1f, Vector3.down), out hit, 0.2f, LayerIndex.world.mask); }
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            bool wasDown;
            public bool justPressed { get { return down && !wasDown; } }
            public void PushState(bool newState) { wasDown = down; down = newState; }
        }
        public Vector3 moveVector, aimDirection = Vector3.forward;
        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 aimOrigin { get { return GetComponent<CharacterBody>().aimOriginTransform.position; } }
    }

    public struct CharacterCameraParamsData { public float minPitch, maxPitch, pivotVerticalOffset, fov; public Vector3 idealLocalCameraPos; }
    public class CharacterCameraParams : ScriptableObject { public CharacterCameraParamsData data; }
    public class CameraTargetParams : MonoBehaviour
    {
        public struct CameraParamsOverrideRequest { public CharacterCameraParamsData cameraParamsData; public float priority; }
        public struct CameraParamsOverrideHandle { internal int id; }
        public CharacterCameraParams cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public bool dontRaycastToPivot;
        int overrides;
        public CameraParamsOverrideHandle AddParamsOverride(CameraParamsOverrideRequest request, float transitionDuration)
        {
            Debug.Log("camera override " + (++overrides) + " added: pivot offset " + Util.F(request.cameraParamsData.pivotVerticalOffset) + ", pitch " + Util.F(request.cameraParamsData.minPitch) + " to " + Util.F(request.cameraParamsData.maxPitch));
            return new CameraParamsOverrideHandle { id = overrides };
        }
        public CameraParamsOverrideHandle RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration)
        {
            Debug.Log("camera override " + handle.id + " removed");
            return default(CameraParamsOverrideHandle);
        }
    }
    public static class CameraRigController
    {
        // There is no camera here, so the aim ray is left as it is.
        public static Ray ModifyAimRayIfApplicable(Ray ray, GameObject target, out float extraRaycastDistance) { extraRaycastDistance = 0f; return ray; }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
        public bool dontReleaseModelOnDeath, autoUpdateModelTransform, dontDetatchFromParent, noCorpse, normalizeToFloor, preserveModel;
    }
    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo { public Renderer renderer; public Material defaultMaterial; public ShadowCastingMode defaultShadowCastingMode; public bool ignoreOverlays; }
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos;
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays;
        private SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }
    public class TemporaryOverlay : MonoBehaviour { }
    public class ModelSkinController : MonoBehaviour { public SkinDef[] skins; }
    public class SkinDef : ScriptableObject
    {
        public struct MeshReplacement { public Renderer renderer; public Mesh mesh; }
        public string nameToken;
        public GameObject rootObject;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient;
        public CharacterBody body;
        public bool dontShowHealthbar;
    }
    public class Interactor : MonoBehaviour { public float maxInteractionDistance; }
    public class InteractionDriver : MonoBehaviour { public bool highlightInteractor; }
    public class SfxLocator : MonoBehaviour { public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop; }
    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal }
        public HealthComponent healthComponent;
        public bool isBullseye;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup;
    }
    public class HurtBoxGroup : MonoBehaviour { public HurtBox[] hurtBoxes; public HurtBox mainHurtBox; public int bullseyeCount; }
    public class AimAnimator : MonoBehaviour
    {
        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMax, pitchRangeMin, yawRangeMin, yawRangeMax, pitchGiveupRange, yawGiveupRange, giveupDuration;
    }
    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString, sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }
    public class LineBetweenTransforms : MonoBehaviour { public Transform[] _transformNodes; }
    public class CharacterDeathBehavior : MonoBehaviour { public EntityStateMachine deathStateMachine; public SerializableEntityStateType deathState; }
    public class TeamComponent : MonoBehaviour { public TeamIndex teamIndex = TeamIndex.Player; }
    public class CharacterMaster : MonoBehaviour { public GameObject bodyPrefab; }
    public class UnlockableDef : ScriptableObject { }
    public class ItemDisplayRuleSet : ScriptableObject { }
    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public UnlockableDef unlockableDef;
        public Color primaryColor;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
    }
    public static class ViewablesCatalog
    {
        public class Node { public Node(string name, bool isFolder, Node parent = null) { } }
    }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill { public bool enabled; public string skillNameToken, skillDescriptionToken; public Sprite icon; }
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Loadout, Upgrade, Replacement, Contextual, Network }
        class Override { public object source; public SkillDef skillDef; public SkillOverridePriority priority; }
        private SkillFamily _skillFamily;
        readonly List<Override> overrides = new List<Override>();
        float rechargeStopwatch, baseRechargeStopwatch;
        int baseStock;
        public int stock;
        public SkillFamily skillFamily { get { return _skillFamily; } }
        public SkillDef baseSkill { get { return _skillFamily.variants[0].skillDef; } }
        public SkillDef skillDef { get; private set; }

        void Awake()
        {
            skillDef = baseSkill;
            stock = skillDef.baseMaxStock;
        }
        void FixedUpdate()
        {
            if (stock < skillDef.baseMaxStock && (rechargeStopwatch += Time.fixedDeltaTime) >= skillDef.baseRechargeInterval)
            {
                stock = Math.Min(stock + skillDef.rechargeStock, skillDef.baseMaxStock);
                rechargeStopwatch = 0f;
            }
        }
        public void SetSkillOverride(object source, SkillDef skill, SkillOverridePriority priority)
        {
            overrides.Add(new Override { source = source, skillDef = skill, priority = priority });
            Assign();
        }
        public void UnsetSkillOverride(object source, SkillDef skill, SkillOverridePriority priority)
        {
            overrides.RemoveAll(o => o.source == source && o.skillDef == skill && o.priority == priority);
            Assign();
        }
        // The highest priority override wins; the base skill keeps its stock and recharge while overridden.
        void Assign()
        {
            SkillDef next = overrides.Count == 0 ? baseSkill : overrides.OrderBy(o => o.priority).Last().skillDef;
            if (next == skillDef) return;
            if (skillDef == baseSkill) { baseStock = stock; baseRechargeStopwatch = rechargeStopwatch; }
            skillDef = next;
            stock = next == baseSkill ? baseStock : next.fullRestockOnAssign ? next.baseMaxStock : 0;
            rechargeStopwatch = next == baseSkill ? baseRechargeStopwatch : 0f;
        }
        public bool ExecuteIfReady()
        {
            EntityStateMachine machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            if (stock < skillDef.requiredStock || !machine.SetInterruptState((EntityState)Activator.CreateInstance(skillDef.activationState.stateType), skillDef.interruptPriority)) return false;
            stock -= skillDef.stockToConsume;
            return true;
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType mainStateType;
        EntityState nextState;
        public EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            return gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
        }
        EntityState NewMainState() { return (EntityState)Activator.CreateInstance(mainStateType.stateType ?? typeof(Idle)); }
        void Start() { SetState(NewMainState()); }
        void SetState(EntityState newState)
        {
            if (state != null) state.OnExit();
            state = newState;
            newState.outer = this;
            Debug.Log(customName + " machine enters " + newState.GetType().Name);
            newState.OnEnter();
        }
        public void SetNextState(EntityState newState) { nextState = newState; }
        public void SetNextStateToMain() { SetNextState(NewMainState()); }
        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if ((nextState ?? state).GetMinimumInterruptPriority() > priority) return false;
            SetNextState(newState);
            return true;
        }
        void FixedUpdate()
        {
            if (nextState != null)
            {
                EntityState taken = nextState;
                nextState = null;
                SetState(taken);
            }
            state.FixedUpdate();
        }
        void Update() { state.Update(); }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
    }
    public class EffectComponent : MonoBehaviour
    {
        public string soundName;
        void Start() { if (!string.IsNullOrEmpty(soundName)) AkSoundEngine.PostEvent(soundName, gameObject); }
    }
    public static class EffectManager
    {
        /// <summary>
        /// The transmit flag is ignored, and the effect is only spawned locally; the game sends it
        /// to clients when it is true.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            Debug.Log("effect " + effectPrefab.name + " at " + effectData.origin + " scale " + Util.F(effectData.scale));
            Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
        }
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            Transform muzzle = obj.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild(muzzleName);
            SpawnEffect(effectPrefab, new EffectData { origin = muzzle.position }, transmit);
        }
    }
    public static class EffectCatalog
    {
        public static EffectIndex FindEffectIndexFromPrefab(GameObject effectPrefab) { return (EffectIndex)R2API.ContentAddition.effects.IndexOf(effectPrefab); }
    }
    public class DestroyOnParticleEnd : MonoBehaviour { }
    public class VFXAttributes : MonoBehaviour { }
    public class ShakeEmitter : MonoBehaviour { }
    public class Tracer : MonoBehaviour { public GameObject beamObject; }
    public class ScaleParticleSystemDuration : MonoBehaviour { public float newDuration; }
    public class ObjectScaleCurve : MonoBehaviour
    {
        public float timeMax;
        void Start() { Debug.Log("effect " + name + " at " + transform.position + " grows over " + Util.F(timeMax) + " s"); }
    }

    // Draws a cubic curve from its own position, leaving along v0, to endTransform.
    public class BezierCurveLine : MonoBehaviour
    {
        public Vector3 v0;
        public Transform endTransform;
        public Vector3[] vertexList = new Vector3[0];
        LineRenderer lineRenderer;
        void Awake() { lineRenderer = GetComponent<LineRenderer>(); }
        void Update()
        {
            Vector3 p0 = transform.position, p3 = endTransform.position, p1 = p0 + v0, p2 = p3;
            vertexList = new Vector3[lineRenderer.numPositions];
            for (int i = 0; i < vertexList.Length; i++)
            {
                float t = i / (float)(vertexList.Length - 1), u = 1 - t;
                vertexList[i] = p0 * (u * u * u) + p1 * (3 * u * u * t) + p2 * (3 * u * t * t) + p3 * (t * t * t);
            }
        }
    }

    public class BulletAttack
    {
        public enum FalloffModel { None }
        public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public FalloffModel falloffModel;
        public LayerMask stopperMask;
        public float procCoefficient, minSpread, maxSpread, damage, force, radius, maxDistance;
        public uint bulletCount;
        public bool smartCollision, isCrit;
        public string muzzleName;

        /// <summary>
        /// Only a single ray is cast, and it does no damage; bulletCount, spread, radius and
        /// falloff are not applied, unlike the game's bullet attack.
        /// </summary>
        public void Fire()
        {
            RaycastHit hit;
            bool hitSomething = Physics.Raycast(new Ray(origin, aimVector), out hit, maxDistance, stopperMask);
            Vector3 end = hitSomething ? hit.point : origin + aimVector.normalized * maxDistance;
            Debug.Log("bullet attack damage " + Util.F(damage) + " force " + Util.F(force) + " max distance " + Util.F(maxDistance) + " radius " + Util.F(radius)
                + " crit " + isCrit + " tracer " + tracerEffectPrefab.name + " to " + end);
            EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = end }, false);
            if (hitSomething) EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = end }, false);
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public GameObject attacker;
        public float baseDamage, baseForce, procCoefficient, radius;
        public bool crit;
        public DamageType damageType;
        public FalloffModel falloffModel;
        public Vector3 position;
        public AttackerFiltering attackerFiltering;
        public EffectIndex impactEffect;
        public TeamIndex teamIndex;
        public DamageColorIndex damageColorIndex;

        /// <summary>
        /// Only the log line is written; nothing in the radius is damaged, unlike the game's blast
        /// attack.
        /// </summary>
        public void Fire()
        {
            Debug.Log("blast attack at " + position + " radius " + Util.F(radius) + " damage " + Util.F(baseDamage) + " " + damageType + " falloff " + falloffModel
                + " filtering " + attackerFiltering + " by " + (attacker ? attacker.name : "none") + " crit " + crit);
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillDescriptionToken, skillName, skillNameToken;
        public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
        public float baseRechargeInterval;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign, isCombatSkill, mustKeyPress, cancelSprintingOnActivation;
        public InterruptPriority interruptPriority;
        public Sprite icon;
        public string[] keywordTokens;
    }
    public class SkillFamily : ScriptableObject
    {
        public struct Variant { public SkillDef skillDef; public ViewablesCatalog.Node viewableNode; }
        public Variant[] variants;
    }
}

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, force;
        public bool crit;
        public DamageType? damageTypeOverride;
    }
    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();
        public void FireProjectile(FireProjectileInfo info)
        {
            Debug.Log("projectile " + info.projectilePrefab.name + " from " + info.position + " toward " + (info.rotation * Vector3.forward) + " damage " + Util.F(info.damage) + " by " + info.owner.name);
            GameObject projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            projectile.GetComponent<ProjectileController>().owner = info.owner;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            damage.damage = info.damage;
            damage.force = info.force;
            damage.crit = info.crit;
            if (info.damageTypeOverride.HasValue) damage.damageType = info.damageTypeOverride.Value;
        }
    }
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab;
        public string startSound;
        public bool shouldPlaySounds;
        public LoopSoundDef flightSoundLoop;
        void Start() { if (!string.IsNullOrEmpty(startSound)) AkSoundEngine.PostEvent(startSound, gameObject); }
    }
    public class ProjectileDamage : MonoBehaviour { public float damage, force; public bool crit; public DamageType damageType; }
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed, lifetime = 5f;
        float age;
        void FixedUpdate()
        {
            transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            if ((age += Time.fixedDeltaTime) >= lifetime)
            {
                Debug.Log("projectile " + name + " ends at its lifetime at " + transform.position);
                Destroy(gameObject);
            }
        }
    }
    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public float blastRadius, blastDamageCoefficient = 1f;
        public AttackerFiltering blastAttackerFiltering;
        public GameObject impactEffect;
        void OnCollisionEnter(Collision collision)
        {
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            new BlastAttack
            {
                attacker = GetComponent<ProjectileController>().owner, position = transform.position, radius = blastRadius, baseDamage = damage.damage * blastDamageCoefficient,
                baseForce = damage.force, crit = damage.crit, damageType = damage.damageType, attackerFiltering = blastAttackerFiltering
            }.Fire();
            if (impactEffect) EffectManager.SpawnEffect(impactEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
            Destroy(gameObject);
        }
    }
    public class ProjectileDirectionalTargetFinder : MonoBehaviour { }
    public class ProjectileSteerTowardTarget : MonoBehaviour { }
    public class ProjectileTargetComponent : MonoBehaviour { }
}

namespace RoR2.Audio
{
    public class LoopSoundDef : ScriptableObject { public string startSoundName; }
}

namespace RoR2.UI
{
    public class PauseScreenController : MonoBehaviour { public static readonly List<PauseScreenController> instancesList = new List<PauseScreenController>(); }
}

namespace RoR2.Orbs { public class Orb { } }
namespace RoR2.Navigation { public class NodeGraph { } }
namespace RoR2.HudOverlay { public class OverlayController { } }
namespace RoR2.Hologram { public class HologramProjector { } }
namespace RoR2.Networking { public class NetworkManagerSystem { } }
namespace HG.BlendableTypes { public struct BlendableFloat { } }

namespace ThreeEyedGames
{
    public class Decal : MonoBehaviour { }
}

namespace KinematicCharacterController
{
    public enum RigidbodyInteractionType { None }
    public enum StepHandlingMethod { None }
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public MonoBehaviour CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions, PreventSnappingOnLedges, PreserveAttachedRigidbodyMomentum, HasPlanarConstraint, LedgeHandling, InteractiveRigidbodyHandling, SafeMovement;
        public float GroundDetectionExtraDistance, MaxStepHeight, MinRequiredStepDepth, MaxStableSlopeAngle, MaxStableDistanceFromLedge, MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;
        /// <summary>
        /// bypassInterpolation is ignored and the transform is written at once, whereas the
        /// character controller's motor sets its transient pose and only skips interpolation when
        /// asked.
        /// </summary>
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.position = position;
            transform.rotation = rotation;
        }
    }
}

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType { get; private set; }
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;
        protected GameObject gameObject { get { return outer.gameObject; } }
        protected Transform transform { get { return outer.transform; } }
        protected CharacterBody characterBody { get { return GetComponent<CharacterBody>(); } }
        protected CharacterMotor characterMotor { get { return GetComponent<CharacterMotor>(); } }
        protected InputBankTest inputBank { get { return GetComponent<InputBankTest>(); } }
        protected SkillLocator skillLocator { get { return GetComponent<SkillLocator>(); } }
        protected TeamComponent teamComponent { get { return GetComponent<TeamComponent>(); } }
        protected CameraTargetParams cameraTargetParams { get { return GetComponent<CameraTargetParams>(); } }
        /// <summary>
        /// Always true in this stub; in the game it holds only for the side with authority over the
        /// body.
        /// </summary>
        protected bool isAuthority { get { return true; } }
        protected bool isGrounded { get { return characterMotor && characterMotor.isGrounded; } }
        protected T GetComponent<T>() { return outer.GetComponent<T>(); }

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() { fixedAge += Time.fixedDeltaTime; }
        public virtual void Update() { }
        public virtual InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Any; }
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }
        public static void Destroy(Object obj) { Object.Destroy(obj); }

        protected Animator GetModelAnimator() { return GetComponent<ModelLocator>().modelTransform.GetComponent<Animator>(); }
        protected Transform FindModelChild(string childName) { return GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild(childName); }
        protected void PlayAnimation(string layerName, string animationStateName) { Debug.Log("animation " + animationStateName + " on " + layerName); }
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            Debug.Log("animation " + animationStateName + " on " + layerName + " over " + Util.F(duration) + " s by " + playbackRateParam);
        }
    }

    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, critStat;
        public override void OnEnter()
        {
            CharacterBody body = characterBody;
            if (body) { damageStat = body.damage; attackSpeedStat = body.attackSpeed; critStat = body.crit; }
        }
        protected Ray GetAimRay() { return new Ray(inputBank.aimOrigin, inputBank.aimDirection); }
        protected bool RollCrit() { return Util.CheckRoll(critStat); }
    }

    public class BaseSkillState : BaseState { }
    public class Idle : EntityState { }

    // Walks the body by its move input and executes the skill of each held button (just pressed, where the skill asks).
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            SkillLocator skills = skillLocator;
            InputBankTest input = inputBank;
            Execute(skills.primary, input.skill1);
            Execute(skills.secondary, input.skill2);
            Execute(skills.utility, input.skill3);
            Execute(skills.special, input.skill4);
            // The transform is moved directly, with no collision, gravity, jumping or sprinting,
            // whereas the game's main state drives the character motor and direction.
            transform.position += input.moveVector * characterBody.moveSpeed * Time.fixedDeltaTime;
        }
        static void Execute(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && (skill.skillDef.mustKeyPress ? button.justPressed : button.down)) skill.ExecuteIfReady();
        }
    }
}

namespace EntityStates.Commando
{
    public class DeathState : EntityState { }
}

namespace EntityStates.Huntress
{
    public class ArrowRain : BaseState
    {
        public static GameObject areaIndicatorPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressArrowRainIndicator.prefab").WaitForCompletion();
    }
}
