using System;
using UnityEngine;

namespace CALDEZO
{
    [Serializable]
    public class Wave
    {
        /**
        This class describes how a spawner spawns.
        If interval in seconds is 1 and totalEntitiesToSpawn
        is 4, then the spawner will spawn at intervals of 1 and
        1 second. While it would spawn the entire wave in
        quick succession if intervalInSeconds is 0.0001.
        However it would be impossible to wait exactly 0
        seconds. By adding start delay, the wave can be started
        at a given interval in seconds after START and not when
        the game starts.
        **/
        [SerializeField] Spawnee spawn = default;
        /// <summary>
        /// Spawns take each location in turn and wrap around to the first.
        /// </summary>
        [Tooltip("Use to cycle through locations")]
        [SerializeField] Transform[] locations = default;
        /// <summary>
        /// Measured in scaled seconds; zero or less spawns one entity per frame.
        /// </summary>
        [SerializeField] float intervalInSeconds = default;
        [SerializeField] float startDelay = default;
        /// <summary>
        /// The number of extra runs after the first one.
        /// </summary>
        [SerializeField] int repeatCount = default;

        public float IntervalInSeconds => intervalInSeconds;
        public Spawnee Spawn => spawn;
        public float StartDelay => startDelay;
        public int RepeatCount => repeatCount;
        public Transform[] Locations => locations;
    }
}
