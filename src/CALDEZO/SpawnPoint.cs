using static CALDEZO.ECS;
using static CALDEZO.Motion;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.AI;
using UniRx;
using UniRx.Triggers;

namespace CALDEZO
{
    /// <summary>
    /// Isn't used but is there for future cases in game.
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        [SerializeField] EntityId id = default;
        public EntityId Id => id;
        /// <summary>
        /// Converts the transform position into a Point on every read.
        /// </summary>
        public Point Position => transform.position;
    }
}
