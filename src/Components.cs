/*
 * Components that steer projectiles along fixed points, push a tracer's beam forward, and run a
 * short-lived teleport mark. A teleport projectile caches its owner and, on striking a collider
 * without a HurtBox, passes its position to the owner's XerathTPHandler. The handler shows a
 * marker and overrides the utility skill until three seconds pass or UnSet runs.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace Xerath
{
    class eeeee : MonoBehaviour
    {
        private GameObject obj;
        private Tracer tracer;
        private void OnEnable()
        {
            tracer = GetComponent<Tracer>();
        }
        private void Update()
        {
            // Runs once, because later frames skip after obj is set, so the beam is pushed 5 units
            // along its local z only the first time it appears.
            if (!obj && tracer && tracer.beamObject)
            {
                obj = tracer.beamObject;
                var pos = obj.transform.localPosition;
                obj.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + 5f);
            }
        }
    }

    class ProjectileLinePathing : MonoBehaviour
    {
        private Rigidbody rigidbody;
        public Vector3[] positions = new Vector3[] { };
        private int index = 0;
        public float speed;
        void OnEnable()
        {
            rigidbody = GetComponent<Rigidbody>();
            ProjectileSimple proj = GetComponent<ProjectileSimple>();
            if (proj)
            {
                // Turned off here, leaving Update below to move the projectile.
                proj.enabled = false;
            }
        }
        void Update()
        {
            if (!rigidbody || positions.Length==0 || index==positions.Length)
                return;

            // Turns a little each frame by speed times frame time toward the target.
            transform.rotation = Quaternion.LookRotation(  Vector3.RotateTowards(transform.forward, positions[index] - transform.position, speed * Time.deltaTime, 0f)  );
            // Lerp with speed as the fraction covers that share of the remaining gap each frame,
            // e.g. speed 0.5 from 8 units away leaves 4, then 2, and speed 1 or more lands on the
            // point at once.
            transform.position = (Vector3.Lerp(transform.position, positions[index], speed));
            // Unity's Vector3 equality tolerates tiny differences, so a shrinking gap eventually
            // counts as arrival and the next point becomes the target.
            if (transform.position == positions[index])
            {
                index++;
            }
        }
    }

    class XerathProjectileTeleport : MonoBehaviour
    {
        private GameObject owner;
        private ProjectileController proj;
        private void OnEnable()
        {
            proj = GetComponent<ProjectileController>();
        }
        private void FixedUpdate()
        {
            // The owner is cached as soon as it is known, because the collision handler needs it.
            if (!owner && proj && proj.owner)
            {
                owner = proj.owner;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            if (collision.collider && collision.collider.gameObject)
            {
                // Hits on hurtboxes place no mark, and any other surface does.
                if (!collision.collider.gameObject.GetComponent<HurtBox>())
                {
                    if (owner)
                    {
                        XerathTPHandler handler = owner.GetComponent<XerathTPHandler>();
                        handler.SetTP(transform.position);
                    }
                }
            }
        }
    }

    class XerathTPHandler : MonoBehaviour
    {
        public Vector3 pos;

        private SkillLocator skillLocator;
        public static RoR2.Skills.SkillDef tpOverride;
        private bool hasOverride;
        private float stopwatch;
        private GameObject tpLocationEffect;

        private void OnEnable()
        {
            skillLocator = GetComponent<SkillLocator>();
        }
        void FixedUpdate()
        {
            if (hasOverride)
            {
                stopwatch += Time.fixedDeltaTime;
                // The override lasts 3 seconds of physics time, e.g. 150 ticks at a 0.02 s fixed
                // step.
                if (stopwatch >= 3)
                {
                    UnSet();
                }
            }
            else
            {
                if (stopwatch > 0f)
                {
                    stopwatch = 0f;
                }
            }
        }

        public void SetTP(Vector3 position)
        {
            pos = position;
            hasOverride = true;
            // A new mark gets the full 3 seconds and replaces the earlier marker.
            stopwatch = 0f;
            if (tpLocationEffect)
            {
                Destroy(tpLocationEffect);
            }
            tpLocationEffect = Object.Instantiate(Prefabs.tpLocEffect, position, Quaternion.Euler(90f,0f,0f) );
            if (skillLocator)
            {
                // Contextual priority swaps the utility skill for tpOverride, with this component
                // as the key that UnSet later passes to remove it.
                skillLocator.utility.SetSkillOverride(this, tpOverride, GenericSkill.SkillOverridePriority.Contextual);
            }
        }

        public void UnSet()
        {
            hasOverride = false;
            if (tpLocationEffect)
            {
                Destroy(tpLocationEffect);
            }
            if (skillLocator)
            {
                skillLocator.utility.UnsetSkillOverride(this, tpOverride, GenericSkill.SkillOverridePriority.Contextual);
            }
        }
    }
}
