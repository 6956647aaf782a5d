using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using UnityEngine;

namespace Xerath
{
    /// <summary>
    /// Shocking Orb: fires the orb in the aim direction. Where it lands on terrain, XerathProjectileTeleport
    /// hands the spot to XerathTPHandler, which offers Teleport as the recast.
    /// </summary>
    internal class Utility : EntityStates.BaseSkillState
    {
        float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = 0.3f / this.attackSpeedStat;
            if (base.isAuthority)
            {
                Ray aimRay = base.GetAimRay();
                // 4x damage; the blast stuns, as the skill's stunning keyword says.
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = Prefabs.tpPropjectile,
                    position = aimRay.origin,
                    rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                    owner = base.gameObject,
                    damage = damageStat * 4f,
                    force = 0f,
                    crit = base.RollCrit(),
                    damageTypeOverride = DamageType.Stun1s
                });
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    /// <summary>
    /// Rematerialize: moves the body onto the spot the orb marked and hands the utility back.
    /// </summary>
    internal class Teleport : EntityStates.BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            XerathTPHandler handler = base.GetComponent<XerathTPHandler>();
            if (handler)
            {
                if (base.isAuthority)
                {
                    // The body root stays as far above the spot as it stood above its feet, so the body
                    // stands on the spot.
                    Vector3 standingOffset = base.transform.position - base.characterBody.footPosition;
                    base.characterMotor.Motor.SetPositionAndRotation(handler.pos + standingOffset, base.transform.rotation);
                }
                EffectManager.SpawnEffect(Prefabs.tpEffect, new EffectData
                {
                    origin = handler.pos,
                    rotation = base.transform.rotation
                }, false);
                handler.UnSet();
            }
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    /// <summary>
    /// Rite of the Arcane: channels on the "Body" machine for up to 10 seconds with the ult camera and the
    /// curve indicator, and swaps the primary for Arcane Barrage, which the primary button casts meanwhile.
    /// </summary>
    internal class Special : EntityStates.BaseSkillState
    {
        public static SkillDef primaryOverride;
        float maxDuration = 10f;
        GameObject lineIndicator;
        /// <summary>
        /// UltPrimary reads the curve's points to lay its projectile's path.
        /// </summary>
        public BezierCurveLine curve;
        CameraTargetParams.CameraParamsOverrideHandle cameraHandle;
        public override void OnEnter()
        {
            base.OnEnter();
            // The indicator is parented to the body, so the curve starts wherever the body is.
            lineIndicator = UnityEngine.Object.Instantiate<GameObject>(Prefabs.ultLineIndicator, base.transform.position, Quaternion.identity);
            lineIndicator.transform.parent = base.transform;
            curve = lineIndicator.GetComponent<BezierCurveLine>();
            cameraHandle = base.cameraTargetParams.AddParamsOverride(new CameraTargetParams.CameraParamsOverrideRequest
            {
                cameraParamsData = Prefabs.ultCameraParams.data,
                priority = 1f
            }, 0.5f);
            // The override restocks on assign, so every channel starts with all six barrages.
            base.skillLocator.primary.SetSkillOverride(this, primaryOverride, GenericSkill.SkillOverridePriority.Contextual);
        }
        public override void Update()
        {
            base.Update();
            RaycastHit raycastHit;
            // The curve's end follows the aimed spot; if the aim misses, it stays where it was.
            if (curve && Physics.Raycast(base.GetAimRay(), out raycastHit, 1000f, LayerIndex.world.mask))
            {
                curve.endTransform.position = raycastHit.point;
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority)
            {
                return;
            }
            // The channel ends after 10 seconds or once no barrage is left. Checking the stock before casting
            // lets the last cast read this state's curve before the channel is torn down.
            if (base.fixedAge >= maxDuration || base.skillLocator.primary.stock == 0)
            {
                outer.SetNextStateToMain();
            }
            else if (inputBank.skill1.down)
            {
                base.skillLocator.primary.ExecuteIfReady();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            base.skillLocator.primary.UnsetSkillOverride(this, primaryOverride, GenericSkill.SkillOverridePriority.Contextual);
            base.cameraTargetParams.RemoveParamsOverride(cameraHandle, 0.5f);
            if (lineIndicator)
            {
                EntityStates.EntityState.Destroy(lineIndicator);
            }
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    /// <summary>
    /// Arcane Barrage: fires the ult projectile along the channel's curve onto the aimed spot.
    /// </summary>
    internal class UltPrimary : EntityStates.BaseSkillState
    {
        float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            duration = 0.5f / this.attackSpeedStat;
            Special special = EntityStateMachine.FindByCustomName(base.gameObject, "Body").state as Special;
            if (base.isAuthority && special != null)
            {
                // The projectile is spawned by the manager, so its path is written on the prefab and copied
                // into the new projectile. Speed 1 steps onto one point of the curve each frame.
                ProjectileLinePathing pathing = Prefabs.ultProjectile.GetComponent<ProjectileLinePathing>();
                pathing.positions = (Vector3[])special.curve.vertexList.Clone();
                pathing.speed = 1f;
                Ray aimRay = base.GetAimRay();
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = Prefabs.ultProjectile,
                    position = aimRay.origin,
                    rotation = Util.QuaternionSafeLookRotation(aimRay.direction),
                    owner = base.gameObject,
                    damage = damageStat * 8f,
                    force = 0f,
                    crit = base.RollCrit()
                });
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
