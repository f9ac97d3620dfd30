using static CALDEZO.ECS;
using UnityEngine;
using static CALDEZO.GameRules;

namespace CALDEZO
{
    /*
     * Attached to Prefab.
     * Listens to delegate trigger for aim (when to fire). Conditional fire logic is found in this script.
     * Creates an entity for projectiles and gives it to a projectile data component (
     * along with a physics handler to set velocity on the projectile, as well an Owner reference).
    */
    public class Shooter : RhinoComponent
    {
        [SerializeField] float rateOfFireInSeconds = default;
        [SerializeField] Transform projectileStart = default;
        [SerializeField] ScenePool projectilePool = default;

        Cooldown cooldown;
        void Awake()
        {
            // Built in Awake from the serialized rate, so changing the rate later in the inspector
            // has no effect until the object is recreated.
            cooldown = new Cooldown(rateOfFireInSeconds, false);
        }

        [ContextMenu("Fire")]
        public void Fire()
        {
            // At most one projectile per cooldown period; calls made while cooling down are
            // dropped silently.
            if (!cooldown.IsCoolingDown())
            {
                projectilePool.GetAvaiable(projectileStart.GetPos(), projectileStart.GetRot());
                // The cooldown restarts only after a projectile has been taken from the pool.
                cooldown.Restart();
            }
        }
    }
}
