using System.Collections;
using static CALDEZO.ECS;
using UnityEngine;
using System.Collections.Generic;

namespace CALDEZO
{
    /// <summary>
    /// Controls how projectiles should fly. Add additional code
    /// for new projectiles that follow other criteria.
    /// For example, projectile that add poison damage for x seconds,
    /// create an extra component/module script for that kind of projectile and attach it.
    /// With this component, assign an explosion prefab and ammo count, then attach a trigger
    /// collider to this game object. (NOTE: Remove rigidbodies from your explosion)
    /// Change the explosion radius based on your gun.
    /// </summary>
    public class Projectile : RhinoComponent
    {
        [SerializeField] bool explodeOnWater = default;
        public bool ExplodeOnWater => explodeOnWater;

        [SerializeField] bool canSlowDown = default;
        public bool CanSlowDown => canSlowDown;

        [SerializeField] bool fixedFollow = default;
        [SerializeField] float delayFollowAmount = default;
        [SerializeField] GameObject targetDestinationReticle = default;

        Rigidbody body = default;
        /// <summary>
        /// Set only after the follow delay elapses; cleared on disable so a reused pooled
        /// projectile starts not following.
        /// </summary>
        bool isFollowing = default;
        GameObject reticle;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        void OnEnable()
        {
            // Each flight ends after the countdown if nothing returned the projectile earlier.
            StartCoroutine(InitCountdown());
            if (delayFollowAmount > 0)
            {
                // With a delay of zero or less no coroutine runs and isFollowing stays false.
                StartCoroutine(DelayFollow());
            }
        }

        IEnumerator Blah()
        {
            yield break;
        }

        void Start()
        {

        }

        void OnDisable()
        {
            isFollowing = false;
            // The reticle belongs to a single flight and is destroyed when the projectile returns
            // to the pool.
            if (reticle != null)
                Destroy(reticle);
        }

        IEnumerator DelayFollow()
        {
            // Disabling the object stops this coroutine, so a projectile deactivated early never
            // starts following on that flight.
            yield return new WaitForSeconds(delayFollowAmount);
            isFollowing = true;
        }

        IEnumerator InitCountdown()
        {
            yield return new WaitForSeconds(5);
            // Deactivation rather than destruction so the pool can hand the projectile out again.
            gameObject.WithActiveFlag(false);
        }

        void FixedUpdate()
        {
            FollowTarget();
        }

        void FollowTarget()
        {

        }

        /// <summary>
        /// Trigger callbacks need a Rigidbody on at least one of the two colliders.
        /// </summary>
        void OnTriggerEnter(Collider other) // needs rigidbody since this uses delegates
        {
            var hitHealth = other.gameObject.GetComponent<Health>();
            // Matches by object name, so only a collider named exactly "Water" takes this path.
            if (other.name == "Water")
            {
                gameObject.WithActiveFlag(false);
                return;
            }
        }
    }
}
