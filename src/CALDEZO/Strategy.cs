/*
 * Provides a spawn helper that returns a fresh clone of the given GameObject.
 */
using static CALDEZO.ECS;
using static CALDEZO.Motion;
using UnityEngine;

namespace CALDEZO
{
    public static class Strategy
    {
        public static GameObject Instantiator(GameObject targetGO)
        {
            return GameObject.Instantiate(targetGO);
        }
    }
}
