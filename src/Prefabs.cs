/*
 * Builds the custom visual and projectile prefabs once at load by cloning stock game assets,
 * swapping their materials, meshes, sounds and components, and storing the results in static
 * fields that the skill states read. The order matters. Clones made from other clones copy
 * whatever edits were already applied: tpLocEffect comes from tpEffect, and the E hit effect comes
 * from the R hit effect. Each projectile is finished only after its ghost and hit effect exist, so
 * it can point at them. Spawnable effects are registered with ContentAddition for EffectManager,
 * while chargeEffect, tpLocEffect, the line indicator and the ghosts are not. Projectiles are
 * cloned with network registration on, and effects with it off.
 */
using EntityStates;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.AddressableAssets;
using ThreeEyedGames;
using HG.BlendableTypes;
using R2API;
using Xerath.Misc;
namespace Xerath
{
    internal class Prefabs
    {
        internal static GameObject blastImpactEffect;
        internal static GameObject tracerEffect;
        internal static GameObject tracerEffectBig;
        internal static GameObject chargeEffect;
        internal static GameObject tpPropjectile;
        internal static GameObject tpPropjectileGhost;
        internal static GameObject tpPropjectileHitEffect;
        internal static GameObject ultLineIndicator;
        internal static GameObject ultProjectile;
        internal static GameObject ultProjectileGhost;
        internal static GameObject ultProjectileHitEffect;
        internal static GameObject tpEffect;
        internal static GameObject tpLocEffect;
        /// <summary>
        /// Only built here; nothing in this class applies it. The ±170 pitch range allows looking
        /// almost straight up or down, and the 111 pivot offset lifts the view far above the body.
        /// </summary>
        internal static CharacterCameraParams ultCameraParams;

        /// <summary>
        /// Must run before any skill state reads these fields, since they stay null until it does.
        /// </summary>
        internal static void CreatePrefabs()
        {
            //TP Effect
            tpEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Huntress/HuntressBlinkEffect.prefab").WaitForCompletion(), "XerathTPEffect", false);
            // Retargets the blink effect's child renderers by name. A child whose name matches no
            // case keeps its stock material.
            foreach (ParticleSystemRenderer psr in tpEffect.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                switch (psr.name)
                {
                    case "Dash":
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarGolem/matLunarGolemMuzzleFlash.mat").WaitForCompletion();
                        break;
                    case "DashRings":
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/EliteLunar/matEliteLunarDonut.mat").WaitForCompletion();
                        break;
                    case "Cubes":
                        // Cubes also gets a flat mesh from the mod's own asset bundle. This throws
                        // if the bundle has no circleMesh object with a MeshFilter.
                        psr.mesh = Assets.MainAssetBundle.LoadAsset<GameObject>("circleMesh").GetComponent<MeshFilter>().mesh;
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/EliteLunar/matEliteLunarParticleReplacement.mat").WaitForCompletion();
                        break;
                    case "Flash, White (1)":
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarGolem/matLunarGolemMuzzleFlash.mat").WaitForCompletion();
                        break;
                }
            }
            // EffectComponent plays this sound whenever the effect is spawned through
            // EffectManager.
            tpEffect.GetComponent<EffectComponent>().soundName = "Play_Xerath_R_Cast2";
            ContentAddition.AddEffect(tpEffect);

            //TP Location
            tpLocEffect = PrefabAPI.InstantiateClone(tpEffect, "TPLocEffect", false);
            // The true argument includes inactive children. Looping at a steady 15 particles per
            // second turns the one-shot burst into a continuous marker. Hierarchy scaling lets the
            // (2,2,4) transform scale set below stretch the particles as well.
            foreach (ParticleSystem particle in tpLocEffect.GetComponentsInChildren<ParticleSystem>(true))
            {
                var main = particle.main;
                main.loop = true;
                main.duration = 0.5f;
                var emission = particle.emission;
                emission.rateOverTime = 15f;
                main.scalingMode = ParticleSystemScalingMode.Hierarchy;
            }
            tpLocEffect.transform.localScale = new Vector3(2, 2, 4);
            // Without DestroyOnParticleEnd the marker no longer removes itself when its particles
            // finish, so whatever spawns it must destroy it. Dropping EffectComponent and
            // VFXAttributes takes it off the EffectManager path.
            Object.Destroy(tpLocEffect.GetComponent<DestroyOnParticleEnd>());
            Object.Destroy(tpLocEffect.GetComponent<VFXAttributes>());
            Object.Destroy(tpLocEffect.GetComponent<EffectComponent>());

            //R line indicator
            ultLineIndicator = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/BasicThrowableVisualizer.prefab").WaitForCompletion(), "XerathUltLineIndicator", false);
            var lineRenderer = ultLineIndicator.GetComponent<LineRenderer>();
            lineRenderer.widthMultiplier = 3;
            lineRenderer.textureMode = LineTextureMode.Stretch;
            // 128 points keep the curved line smooth.
            lineRenderer.numPositions = 128;
            // BezierCurveLine fills the line's points along a curve from this object to
            // EndTransform, shaped by v0. Moving that child moves the end of the line.
            var bl = ultLineIndicator.AddComponent<BezierCurveLine>();
            bl.v0 = new Vector3(0, 400, 100);
            var endTransform = new GameObject("EndTransform");
            endTransform.transform.SetParent(ultLineIndicator.transform);
            bl.endTransform = endTransform.transform;
            ultCameraParams = ScriptableObject.CreateInstance<CharacterCameraParams>();
            ultCameraParams.data = new CharacterCameraParamsData
            {
                minPitch = -170f,
                maxPitch = 170f,
                pivotVerticalOffset = 111f,
                idealLocalCameraPos = new Vector3(0, 0, -8.18f),
                fov = 60f,
            };

            blastImpactEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lightning/LightningStrikeImpact.prefab").WaitForCompletion(), "XerathBlastImpactEffect", false);
            blastImpactEffect.GetComponent<EffectComponent>().soundName = "Play_Xerath_W_Hit";
            // Scaled up 2.8 times from the stock strike impact.
            blastImpactEffect.transform.localScale = Vector3.one * 2.8f;
            ContentAddition.AddEffect(blastImpactEffect);

            //Auto effects
            //Small
            tracerEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Golem/TracerGolem.prefab").WaitForCompletion(), "XerathTracerEffect", false);
            // Adds VFXAttributes, which the stock tracer lacks, plus the eeeee component.
            tracerEffect.AddComponent<VFXAttributes>();
            tracerEffect.GetComponent<EffectComponent>().soundName = "Play_Xerath_Q_Hit";
            tracerEffect.AddComponent<eeeee>();
            // Instantiating the material makes a private copy, so disabling VERTEXCOLOR here
            // leaves the shared stock material untouched.
            Material tempMat = Object.Instantiate(Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarGolem/matLunarGolemMuzzleFlash.mat").WaitForCompletion());
            tempMat.DisableKeyword("VERTEXCOLOR");
            // Only the first ParticleSystemRenderer found receives the copied material.
            tracerEffect.GetComponentInChildren<ParticleSystemRenderer>().material = tempMat;
            ContentAddition.AddEffect(tracerEffect);
            //Large
            tracerEffectBig = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidRaidCrab/TracerVoidRaidCrabTripleBeam.prefab").WaitForCompletion(), "XerathTracerEffectBig", false);
            // Brings over the ShakeEmitter from another stock effect, so the full-charge beam
            // shakes the camera.
            Utils.CopyComponent(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Brother/BrotherDashEffect.prefab").WaitForCompletion().GetComponent<ShakeEmitter>(), tracerEffectBig);
            // Removes the ground decal child. This throws if the prefab has no Decal.
            Object.Destroy(tracerEffectBig.GetComponentInChildren<Decal>().gameObject);
            tracerEffectBig.AddComponent<VFXAttributes>();
            tracerEffectBig.GetComponentInChildren<Light>().color = Color.cyan;
            // Array.Find returns null when no LineRenderer is named Beam1, so this line throws in
            // that case.
            System.Array.Find(tracerEffectBig.GetComponentsInChildren<LineRenderer>(), element => element.name == "Beam1").material = Addressables.LoadAssetAsync<Material>("RoR2/Junk/Mage/matMageLightningLaser.mat").WaitForCompletion();
            foreach (ParticleSystemRenderer psr in tracerEffectBig.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                switch(psr.name)
                {
                    case "BeamParticles, Rings":
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/matLightningArm.mat").WaitForCompletion();
                        break;
                    case "BeamParticles, Small":
                        psr.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarGolem/matLunarGolemMuzzleFlash.mat").WaitForCompletion();
                        break;
                }
            }
            ContentAddition.AddEffect(tracerEffectBig);

            //Q charge effect
            chargeEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/ChargeMageLightningBomb.prefab").WaitForCompletion(), "XerathChargeEffect", false);
            chargeEffect.GetComponentInChildren<MeshRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarWisp/matLunarWispMinigunTell.mat").WaitForCompletion();
            // Hides one spark trail. Like the other name lookups, this throws if the child is
            // absent.
            System.Array.Find(chargeEffect.GetComponentsInChildren<ParticleSystemRenderer>(), element => element.name == "Sparks, Trail (1)").gameObject.SetActive(false);

            //R projectile hit effect
            ultProjectileHitEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/EliteLightning/LightningStakeNova.prefab").WaitForCompletion(), "XerathUltProjectileHitEffect", false);
            ultProjectileHitEffect.GetComponent<EffectComponent>().soundName = "Play_Xerath_R_Hit";
            ContentAddition.AddEffect(ultProjectileHitEffect);

            //E projectile hit effect
            tpPropjectileHitEffect = PrefabAPI.InstantiateClone(ultProjectileHitEffect, "XerathTPProjectileHitEffect", false);
            tpPropjectileHitEffect.GetComponent<EffectComponent>().soundName = "Play_Xerath_E_Hit";
            ContentAddition.AddEffect(tpPropjectileHitEffect);

            //E projectile ghost
            tpPropjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageLightningboltGhost.prefab").WaitForCompletion(), "XerathTPProjectileGhost", false);
            Transform trail = null;
            Transform bolt = null;
            // The true argument includes inactive children, which is needed because both trails
            // are switched on here.
            foreach (Transform transform in tpPropjectileGhost.GetComponentsInChildren<Transform>(true))
            {
                switch (transform.name)
                {
                    case "Trail,Short":
                        transform.gameObject.SetActive(true);
                        trail = transform;
                        TrailRenderer rotationTrail = transform.GetComponent<TrailRenderer>();
                        rotationTrail.time = 0.3f;
                        rotationTrail.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/matLightningArm.mat").WaitForCompletion();
                        break;
                    case "Spinner":
                        bolt = transform;
                        break;
                    case "Trail,Long":
                        transform.gameObject.SetActive(true);
                        break;
                    case "Sphere (1)":
                        transform.GetComponent<MeshRenderer>().material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Lightning/matLightningStrike.mat").WaitForCompletion();
                        break;

                }
            }
            // Moves the short trail under the spinner's first child and places a copy under its
            // second child, so each spinning part leaves its own trail. This needs the Trail,Short
            // and Spinner children found above and at least two children under Spinner, otherwise
            // it throws.
            Transform copyChild = bolt.GetChild(0);
            trail.SetParent(copyChild);
            trail.localPosition = Vector3.zero;
            Transform rotationChild = bolt.GetChild(1);
            GameObject rotationTrailClone = Object.Instantiate(trail.gameObject, rotationChild);
            rotationTrailClone.transform.localPosition = Vector3.zero;

            //E projectile
            tpPropjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Mage/MageLightningboltBasic.prefab").WaitForCompletion(), "XerathTPProjectile", true);
            // Networked clone (last argument true), since projectiles are spawned and synced
            // across clients.
            tpPropjectile.AddComponent<XerathProjectileTeleport>();
            tpPropjectile.GetComponent<ProjectileImpactExplosion>().impactEffect = tpPropjectileHitEffect;
            var tpPropjectileContoller = tpPropjectile.GetComponent<ProjectileController>();
            tpPropjectileContoller.ghostPrefab = tpPropjectileGhost;
            tpPropjectileContoller.startSound = "Play_Xerath_E_Mis";
            ContentAddition.AddProjectile(tpPropjectile);

            //R projectile ghost
            ultProjectileGhost = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/HermitCrab/HermitCrabBombGhost.prefab").WaitForCompletion(), "XerathUltProjectileGhost", false);
            // Indices 0 and 1 rely on the stock ghost's renderer order and on it having at least
            // two particle renderers.
            var psrGhost = ultProjectileGhost.GetComponentsInChildren<ParticleSystemRenderer>();
            psrGhost[0].material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Common/VFX/matJellyfishLightningLarge.mat").WaitForCompletion();
            psrGhost[0].transform.localScale = Vector3.one;
            psrGhost[1].material = Addressables.LoadAssetAsync<Material>("RoR2/Base/LunarWisp/matLunarWispMuzzleBurst.mat").WaitForCompletion();
            var mrGhost = ultProjectileGhost.GetComponentInChildren<MeshRenderer>();
            mrGhost.transform.localScale = Vector3.one * 0.7f;
            mrGhost.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/EliteIce/matAffixWhiteSphereExplosion.mat").WaitForCompletion();
            var trailGhost = ultProjectileGhost.GetComponentInChildren<TrailRenderer>();
            trailGhost.time = 0.4f;
            trailGhost.startWidth = 5;
            trailGhost.endWidth = 1;
            trailGhost.material = Addressables.LoadAssetAsync<Material>("RoR2/Base/Lightning/matLightningStrike.mat").WaitForCompletion();
            trailGhost.textureMode = LineTextureMode.DistributePerSegment;

            //R Projectile
            ultProjectile = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/ElectricWorm/ElectricWormSeekerProjectile.prefab").WaitForCompletion(), "XerathUltProjectile", true);
            // Removing the target finder, steering and target components stops the seeker
            // projectile from homing on enemies.
            Object.Destroy(ultProjectile.GetComponent<ProjectileDirectionalTargetFinder>());
            Object.Destroy(ultProjectile.GetComponent<ProjectileSteerTowardTarget>());
            Object.Destroy(ultProjectile.GetComponent<ProjectileTargetComponent>());
            var impactExplosion = ultProjectile.GetComponent<ProjectileImpactExplosion>();
            // Explodes on impact with radius 20. NeverHitSelf keeps the caster out of their own
            // explosion.
            impactExplosion.blastRadius = 20;
            impactExplosion.blastAttackerFiltering = AttackerFiltering.NeverHitSelf;
            impactExplosion.impactEffect = ultProjectileHitEffect;
            var ultProjectileController = ultProjectile.GetComponent<ProjectileController>();
            ultProjectileController.ghostPrefab = ultProjectileGhost;
            ultProjectileController.shouldPlaySounds = true;
            ultProjectileController.startSound = "Play_Xerath_R_Mis";
            // The loop sound def is created at runtime with the cast sound as its start event. No
            // stop event is set here.
            LoopSoundDef loopSoundDef = ScriptableObject.CreateInstance<LoopSoundDef>();
            loopSoundDef.startSoundName = "Play_Xerath_R_Mis";
            ultProjectileController.flightSoundLoop = loopSoundDef;
            ultProjectile.AddComponent<ProjectileLinePathing>();
            ContentAddition.AddProjectile(ultProjectile);
        }
    }
}
