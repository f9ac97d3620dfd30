using static CALDEZO.ECS;
using static CALDEZO.Motion;
using System;
using UnityEngine;

namespace CALDEZO
{
    /// <summary>
    /// This class defers the job to the spawn method through the strategy.
    /// The client of WaveRunner must listen to each spawn event
    /// and then determin wome these enemies should path.
    /// They do this by getting access to the instatiaed gameobject in the
    /// spawn event and getting the nav agent and setting its next or end
    /// position. This will in turn set the pathing set by the DroneSpawner.
    /// This DroneSpawner is seperate so that we have the logic for
    /// nav agents and enemy pathing seperate. There are further
    /// issues that were out of scope stemming from the fact that
    /// the NavMeshAgent component, in Unity, contains a state that
    /// needs to be set for every instatiated prefab. These cannot be set
    /// on the prefab itself. When the Nav enabled member on NavmeshAgent
    /// turns false, we need to set the next and end position. The only
    /// feasible way to do this is by destroying the game object and
    /// instatiating a new game object with the updated pathing, for each drone
    /// as it belongs to each seperate wave of enemies. Considering that we will
    /// use object pooling for each enemy throughout the rest of their
    /// existence in the game, only the game objects that subscribe to the 
    /// OnDisable event will be destroyed after the pool has instatiated 2
    /// of each enemy, continously. We can then check to see if the number of
    /// enemies is not greater than the 2 times the pool. Since the object
    /// warm up will make the new garbage's disable didn't work't disable immediately,
    /// we can safely put this limit. These drones will also have their start and end points
    /// as they cross through the level. Consequently, we will only need to set
    /// the end position for the navagent until they reach the end to deactivate them.
    /// The drone spawner will also contain multiple arrays for waves and not only just
    /// one array of waypoint Transforms. This is not covered by the current scope.
    /// Coming back to the other point, we use two game objects to add and remove elapsed
    /// drone amounts as we will be using multiple drone spawner for the same wave runner now.
    /// </summary>
    [System.Serializable]
    public class Spawnee
    {
        [SerializeField] int totalEntitiesToSpawn = default;
        public int TotalEntitiesToSpawn => totalEntitiesToSpawn;
        /// <summary>
        /// Takes the spawn location and must return the created object; WaveRunner calls it without
        /// a null check.
        /// </summary>
        public Func<Motion.Point, GameObject> Strategy { get; set; }
    }
}
