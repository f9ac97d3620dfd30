using static CALDEZO.ECS;
using UnityEngine;

namespace CALDEZO
{
    /// <summary>
    /// Enters its entity into Scene.Entities, keyed by the GameObject, and takes it out when
    /// destroyed.
    /// </summary>
    public class RegisterEntity : MonoBehaviour
    {
        public void Attach(Entity owner)
        {
            Scene.Entities[gameObject] = owner;
        }

        private void OnDestroy()
        {
            Scene.Entities.Remove(gameObject);
        }
    }
}
