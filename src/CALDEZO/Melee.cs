using static CALDEZO.ECS;
using UnityEngine;

namespace CALDEZO
{
    /*
     * Attached to the weapon to listen to when AI is in Engage (animation trigger delegate).
    */
    public class Melee : RhinoComponent
    {
        [SerializeField] HealthModifer healthModifier = default;
        [SerializeField] Targeter targeter = default;

        /// <summary>
        /// Invoked by animation event. 
        /// </summary>
        public void Engage()
        {
            // The hits are not used further here, and the health modifier is not applied in this
            // method.
            var hits = targeter.CastAll();
        }
    }
}
