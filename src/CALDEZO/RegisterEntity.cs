using ECS;
using UnityEngine;

namespace CALDEZO
{
    /// <summary>
    /// Both hooks are empty, so attaching or destroying has no effect.
    /// </summary>
    public class RegisterEntity : MonoBehaviour
    {
        public void Attach(Entity owner)
        {
        }

        private void OnDestroy()
        {
        }
    }
}
