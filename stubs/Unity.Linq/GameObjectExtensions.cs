// Stand-in for Unity.Linq (LINQ to GameObject): walks the engine stand-in's transform hierarchy.
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        // The direct children, in sibling order.
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            var transform = origin.transform;
            for (var i = 0; i < transform.childCount; i++)
                yield return transform.GetChild(i).gameObject;
        }
    }
}
