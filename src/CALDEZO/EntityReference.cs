/*
 * Holds an Entity value on a GameObject, serialized and readable or replaceable through Ref.
 */
using static CALDEZO.ECS;
using UnityEngine;

namespace CALDEZO
{
    public class EntityReference : MonoBehaviour
    {
        [SerializeField]
        private Entity entity;
        public Entity Ref
        {
            get => entity;
            set => entity = value;
        }
    }
}
