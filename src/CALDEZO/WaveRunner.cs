using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.AI;
using UniRx;
using System.Linq;
using UniRx.Triggers;
using static CALDEZO.Motion;

namespace CALDEZO
{
    /**
     * <summary>
     * Must hook up the  wave runner to a drone spawner.\
     * The drone spawner can then spawn all 
     * the enemies at the right time if the WaveRunner
     * has been started. Waves only mean that
     * a designer can set up when and how fast
     * the drones come out. To get this correct,
     * they must listen to the entitiy spawn events
     * and set the enemy pathing in the drone spawner.
     * </summary>
    */
    public class WaveRunner : MonoBehaviour
    {
        [SerializeField] int maxTotalUnits = default;
        public event Action<GameObject> EntitySpawned;

        public void StartWave(Wave wave)
        {
            // Every wave starts as repeat 0; repeats continue until the count passes RepeatCount.
            StartCoroutine(Delay(wave, 0));
        }

        public void Stop()
        {
            // Stops all delay and interval coroutines for every wave started on this runner.
            StopAllCoroutines();
        }

        IEnumerator Delay(Wave wave, int waveCount)//start delay
        {
            float timeElapsed = 0;
            // Waits using scaled frame time, so pausing with a time scale of zero also pauses the
            // delay.
            while (timeElapsed < wave.StartDelay)
            {
                timeElapsed += Time.deltaTime;
                yield return null;
            }
            StartCoroutine(Interval(wave, waveCount));
        }

        IEnumerator Interval(Wave wave, int waveCount)
        {
            // Starting at the full interval makes the first spawn happen on the first frame
            // instead of after one interval.
            float timeElapsed = wave.IntervalInSeconds;
            // A one-element array so the disable callback and this coroutine change the same live
            // count.
            int[] spawnedEntityCount = new int[] { 0 };
            int totalSpawned = 0;//all spawned in this wave, disabled or not
            int currentLocation = 0;//just points to whatever location
            bool isFinished = false;

            while (!isFinished)
            {
                // While the number of live units is at the cap, the timer stops too, and spawning
                // resumes only when units are disabled.
                if (spawnedEntityCount[0] < maxTotalUnits)//if not reached the max limit...
                {
                    timeElapsed += Time.deltaTime;
                    if (timeElapsed >= wave.IntervalInSeconds)//if time to spawn
                    {
                        // Strategy must be assigned before the wave starts, and Locations must
                        // have at least one entry.
                        GameObject go = wave.Spawn.Strategy(wave.Locations[currentLocation].position);

                        go.OnDisableAsObservable()
                        .Take(1)
                        .Subscribe(_ =>
                        {
                            // Runs once per spawned object, so reused pooled objects are counted
                            // down only for the first disable.
                            spawnedEntityCount[0]--;
                        });

                        var nav = go.GetComponent<NavMeshAgent>();
                        if (nav != null)
                        {
                            nav.nextPosition = wave.Locations[currentLocation].position;
                        }

                        EntitySpawned?.Invoke(go);//notify drone spawner who should be emanating to path through the level

                        timeElapsed = 0;
                        // Cycles through locations in order: with 3 locations the sequence is
                        // 0,1,2,0,1,...
                        currentLocation = (currentLocation < wave.Locations.Length - 1)//one by one
                            ? ++currentLocation
                            : 0;
                        spawnedEntityCount[0]++;//increment the amount of live drones

                        // Compares the total spawned, not the live count, so disabled units
                        // neither make the wave spawn past TotalEntitiesToSpawn nor keep it from
                        // finishing.
                        if (++totalSpawned >= wave.Spawn.TotalEntitiesToSpawn)
                        {
                            isFinished = true;//stop spawning new drones if reached the max limit
                        }
                    }
                }
                yield return null;
            }

            // With a RepeatCount of 2 the wave runs three times in total: counts 0, 1 and 2.
            if (++waveCount <= wave.RepeatCount)//recursive + repeat wave
            {
                StartCoroutine(Delay(wave, waveCount));
            }
        }
    }
}
