using static CALDEZO.ECS;
using UnityEngine;

namespace CALDEZO
{
    /// <summary>
    /// Enters its entity into Scene.Entities, keyed by the GameObject, and takes it out when
    /// destroyed. Without a loaded Scene nothing is registered.
    /// </summary>
    public class RegisterEntity : MonoBehaviour
    {
        public void Attach(Entity owner)
        {
            if (Scene.Entities != null) Scene.Entities[gameObject] = owner;
        }

        private void OnDestroy()
        {
            if (Scene.Entities != null) Scene.Entities.Remove(gameObject);
        }
    }
}
