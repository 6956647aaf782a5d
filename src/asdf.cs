/*
 * Defines the character's entity states: a main state that can start a dance emote, the emote
 * itself, and charge-then-cast pairs for the primary and secondary skills. Each skill's first
 * state handles input and aiming, then hands its result to a cast state. Primary passes its charge
 * fraction to PrimaryCast, and Secondary writes the aimed ground point into a prepared
 * SecondaryCast every frame. The cast states fire their attacks only on the authority and read
 * prefabs built by Prefabs.CreatePrefabs, which must run first. Every state here except
 * CharacterMain returns Vehicle as its minimum interrupt priority.
 */
using BepInEx;
using R2API;
using R2API.Networking.Interfaces;
using R2API.Utils;
using RoR2;
using RoR2.Audio;
using RoR2.Hologram;
using RoR2.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.Networking;
namespace Xerath
{
    /// <summary>
    /// Main state that adds a key-combo check on top of the stock movement handling.
    /// </summary>
    internal class CharacterMain : EntityStates.GenericCharacterMain
    {
        public override void OnEnter()
        {
            base.OnEnter();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Checked every fixed tick; once BaseEmote is queued, this state exits.
            if(buttonPressed())
            {
                outer.SetNextState(new BaseEmote());
            }
        }
        bool buttonPressed()
        {
            // Ignored while any pause screen is open, while airborne, or for bodies this client
            // does not control, so only the local owner's keys start the emote.
            if(PauseScreenController.instancesList.Count == 0)
            {
                if (isGrounded && characterBody.hasEffectiveAuthority)
                {
                    if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.Alpha3))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    internal class BaseEmote : EntityStates.BaseState
    {
        uint ID;
        /// <summary>
        /// Minimum time in the emote before movement input can end it.
        /// </summary>
        float emoteDuration = 1f;
        public override void OnEnter()
        {
            base.OnEnter();
            base.PlayAnimation("FullBody, Override", "Dance");
            // Stores the playing ID so OnExit stops exactly this music instance.
            ID = AkSoundEngine.PostEvent(Sounds.Play_Xerath_Music, base.gameObject);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Ends only after one second has passed and the owner gives movement input, and only
            // the authority switches state.
            if (base.fixedAge >= emoteDuration && isAuthority && inputBank.moveVector != Vector3.zero)
            {
                outer.SetNextStateToMain();
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            AkSoundEngine.StopPlayingID(ID);
            // Sets the DanceOver animator trigger when the emote ends for any reason.
            base.GetModelAnimator().SetTrigger("DanceOver");
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            // Only states requesting Vehicle priority or higher can replace this one, so normal
            // skill use cannot cut the emote short.
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    internal class Primary : EntityStates.BaseSkillState
    {
        GameObject chargeEffectInstance;
        float duration;
        uint ID;
        public override void OnEnter()
        {
            base.OnEnter();
            // Full charge time shrinks with attack speed: 2 s at 1.0 and 1 s at 2.0.
            duration = 2f / this.attackSpeedStat;
            base.GetModelAnimator().SetFloat("Primary", this.attackSpeedStat);
            base.PlayAnimation("FullBody, Override", "Primary");
            Transform effectMuzzle = base.FindModelChild("chargeMuzzle");
            // Parented to the muzzle so the charge visual follows it; it is destroyed in OnExit.
            chargeEffectInstance = UnityEngine.Object.Instantiate<GameObject>(Prefabs.chargeEffect, effectMuzzle.position, effectMuzzle.rotation);
            chargeEffectInstance.transform.parent = effectMuzzle;
            ScaleParticleSystemDuration par = chargeEffectInstance.GetComponent<ScaleParticleSystemDuration>();
            ObjectScaleCurve obc = chargeEffectInstance.GetComponent<ObjectScaleCurve>();
            // Stretches the particle and scale curves to the charge time, so the visual reaches
            // full size when the charge reaches 1.
            if (par)
            {
                par.newDuration = duration;
            }
            if (obc)
            {
                obc.timeMax = duration;
            }
            AkSoundEngine.PostEvent(Sounds.Play_Xerath_Q_Cast, base.gameObject);
            // The charge loop sound is posted only on the authority; on other clients ID stays 0.
            if (isAuthority)
            {
                ID = AkSoundEngine.PostEvent(Sounds.Play_Xerath_Q_Loop, base.gameObject);
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // Fraction of full charge, e.g. 1 s into a 2 s charge gives 0.5.
            float charge = Mathf.Clamp01(this.fixedAge / this.duration);
            // Fires at full charge or as soon as the button is released. Only the authority makes
            // the switch; other clients receive the new state over the network.
            if (this.fixedAge >= this.duration || !inputBank.skill1.down)
            {
                if (isAuthority)
                {
                    PrimaryCast fireEmblemNormalAttackB = new PrimaryCast();
                    fireEmblemNormalAttackB.charge = charge;
                    this.outer.SetNextState(fireEmblemNormalAttackB);
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // Stops the loop and removes the charge visual however the state ends.
            AkSoundEngine.StopPlayingID(ID);
            EntityStates.EntityState.Destroy(chargeEffectInstance);
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    internal class PrimaryCast : EntityStates.BaseSkillState
    {
        public float charge;
        float duration;
        public override void OnEnter()
        {
            base.OnEnter();
            // Recovery time after the shot: 0.65 s at attack speed 1.
            duration = 0.65f / this.attackSpeedStat;
            base.GetModelAnimator().SetTrigger("PrimaryEnd");
            Fire();
        }

        /// <summary>
        /// The muzzle flash plays on every client, but only the authority fires the bullet. Charge
        /// scales damage from 2x to 5.4x, force from 500 to 1200 and range from 50 to 120; at
        /// charge 0.5 that gives 3.7x, 850 and 85. The big tracer is used only when charge is
        /// exactly 1, which the clamp yields once the full duration has elapsed. Any earlier
        /// release uses the small tracer. Because only world geometry stops the bullet, it passes
        /// through characters.
        /// </summary>
        void Fire()
        {
            EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MuzzleflashMageLightningLarge.prefab").WaitForCompletion(), base.gameObject, "handR", false);
            if (base.isAuthority)
            {
                new BulletAttack
                {
                    owner = base.gameObject,
                    weapon = base.gameObject,
                    origin = base.GetAimRay().origin,
                    falloffModel = BulletAttack.FalloffModel.None,
                    stopperMask = LayerIndex.world.mask,
                    aimVector = base.GetAimRay().direction,
                    procCoefficient = 1f,
                    minSpread = 0f,
                    maxSpread = 0f,
                    bulletCount = 1U,
                    smartCollision = true,
                    damage = base.characterBody.damage * Util.Remap(charge, 0, 1, 2f, 5.4f),
                    force = Util.Remap(charge, 0, 1, 500f, 1200f),
                    tracerEffectPrefab = charge == 1f ? Prefabs.tracerEffectBig : Prefabs.tracerEffect,
                    muzzleName = "gunMuzzle",
                    hitEffectPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/HitsparkCommandoShotgun.prefab").WaitForCompletion(),
                    isCrit = base.RollCrit(),
                    radius = 1.6f,
                    maxDistance = Util.Remap(charge, 0, 1, 50f, 120f)
                }.Fire();
            }
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // The authority returns to the main state once the recovery time has passed.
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

    internal class Secondary : EntityStates.BaseSkillState
    {
        GameObject areaIndicator;
        /// <summary>
        /// A single SecondaryCast is created with this state and updated every frame, so the point
        /// aimed at on the last frame is the one that gets cast.
        /// </summary>
        private SecondaryCast state = new SecondaryCast();
        public override void OnEnter()
        {
            base.OnEnter();
            // Reuses the stock area indicator scaled to 12, matching the blast radius in
            // SecondaryCast.
            areaIndicator = GameObject.Instantiate<GameObject>(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab);
            areaIndicator.transform.localScale = Vector3.one * 12f;
        }
        /// <summary>
        /// Runs every rendered frame, so the indicator tracks the aim smoothly.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (areaIndicator)
            {
                RaycastHit raycastHit;
                float maxDistance = 1000f;
                float num;
                // Casts the camera-adjusted aim ray against world geometry only. num is the extra
                // distance added by the camera adjustment, so the reach stays 1000 beyond it. On a
                // miss, the indicator keeps its last position, and that position is still passed
                // on.
                if (Physics.Raycast(CameraRigController.ModifyAimRayIfApplicable(base.GetAimRay(), base.gameObject, out num), out raycastHit, maxDistance + num, LayerIndex.world.mask))
                {
                    areaIndicator.transform.position = raycastHit.point;
                    areaIndicator.transform.up = raycastHit.normal;
                }
                if (state != null)
                {
                    state.firePosition = areaIndicator.transform.position;
                }
            }
            // Releasing the button commits the most recent indicator position.
            if (!inputBank.skill2.down)
            {
                outer.SetNextState(state);
            }
        }
        public override void OnExit()
        {
            base.OnExit();
            // The indicator is a local object and is removed however the state ends.
            if (areaIndicator)
            {
                EntityStates.EntityState.Destroy(areaIndicator);
            }
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }

    internal class SecondaryCast : EntityStates.BaseSkillState
    {
        float duration;
        bool hasFired;
        public Vector3 firePosition;
        public override void OnEnter()
        {
            base.OnEnter();
            // The cast lasts 0.75 s at attack speed 1, and the blast lands at a quarter of that,
            // 0.1875 s.
            duration = 0.75f / this.attackSpeedStat;
            base.PlayAnimation("FullBody, Override", "Secondary", "Secondary", duration);
            // Vector3.zero is read as "no point set", so the blast falls back to the caster's
            // feet. A real target exactly at the world origin takes this path too.
            if (firePosition == Vector3.zero)
            {
                firePosition = base.characterBody.footPosition;
            }
            EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MuzzleflashMageLightningLargeWithTrail.prefab").WaitForCompletion(), base.gameObject, "handR", false);
            EffectManager.SimpleMuzzleFlash(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MuzzleflashMageLightningLargeWithTrail.prefab").WaitForCompletion(), base.gameObject, "handL", false);
            AkSoundEngine.PostEvent(Sounds.Play_Xerath_W_Cast, base.gameObject);
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            // hasFired limits the blast to one shot, even though FixedUpdate keeps running until
            // the duration ends.
            if (base.fixedAge >= duration * 0.25f && !hasFired)
            {
                hasFired = true;
                Fire();
            }
            if (base.fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        void Fire()
        {
            EffectData effectData = new EffectData
            {
                origin = firePosition,
                scale = 12f
            };
            // Spawned with transmit off, so each client running this state shows the visual itself
            // at firePosition.
            EffectManager.SpawnEffect(Prefabs.blastImpactEffect, effectData, false);
            Ray aimRay = base.GetAimRay();
            if (base.isAuthority)
            {
                // The authority's blast deals 5x damage within 12 units of the target with
                // SweetSpot falloff. It slows whatever it hits and never hits the caster.
                new BlastAttack
                {
                    attacker = base.gameObject,
                    baseDamage = damageStat * 5,
                    baseForce = 0,
                    crit = RollCrit(),
                    damageType = DamageType.SlowOnHit,
                    falloffModel = BlastAttack.FalloffModel.SweetSpot,
                    procCoefficient = 1,
                    radius = 12f,
                    position = firePosition,
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    impactEffect = EffectCatalog.FindEffectIndexFromPrefab(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/OmniImpactVFXLightningMage.prefab").WaitForCompletion()),
                    teamIndex = base.teamComponent.teamIndex,
                    damageColorIndex = (DamageColorIndex)10
                }.Fire();
                // The authority returns to the main state right after the blast, before the full
                // duration elapses.
                outer.SetNextStateToMain();
            }
        }
        // The aimed point travels with the state, so other clients spawn the visual there too.
        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(firePosition);
        }
        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            firePosition = reader.ReadVector3();
        }
        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.Vehicle;
        }
    }
}
