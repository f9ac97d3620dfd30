/*
 * Throws a set of randomly chosen pickups from above this spawner along arcs to given landing
 * points. SpawnPickups instantiates SpawnAmount pickups, gives each an id and a random flight
 * time, and starts one SimulateProjectile coroutine per pickup. Each pickup's sphere collider
 * stays off during flight and is turned back on when it lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcSpawner : MonoBehaviour
{
    [SerializeField] List<GameObject> pickupPrefabs = null;

    [SerializeField] float verticalSpeed = 0f;
    [SerializeField] float verticalSpeedOffset = 0f;
    [SerializeField] float displacementTime = 0f;
    [SerializeField] float displacementTimeOffset = 0f;

    [SerializeField] int spawnAmount = 0;

    public List<GameObject> PickupPrefabs { get => pickupPrefabs; }
    public float VerticalSpeed { get => verticalSpeed; }
    public float VerticalSpeedOffset { get => verticalSpeedOffset; }
    public float DisplacementTime { get => displacementTime; }
    public float DisplacementTimeOffset { get => displacementTimeOffset; }
    public int SpawnAmount { get => spawnAmount; }

    /// <summary>
    /// finalPos and instanceIds are indexed by spawn number, so both need at least SpawnAmount
    /// entries, and PickupPrefabs must not be empty. Integer Random.Range excludes its upper bound,
    /// so any index from 0 to Count-1 can be chosen.
    /// </summary>
    public void SpawnPickups(List<Vector3> finalPos, string[] instanceIds)
    {
        float longestDuration = 0f;

        for (int i = 0; i < SpawnAmount; i++)
        {
            //Select the pickup that will be spawned randomly
            GameObject instance = Instantiate(PickupPrefabs[Random.Range(0, PickupPrefabs.Count)]);

            //Disable sphere collider
            instance.GetComponent<SphereCollider>().enabled = false;

            //add id and trigger arc movement
            PickUpID pickUpId = instance.GetComponent<PickUpID>();

            if (pickUpId == null)
            {
                // Falls back to the parents when the spawned root has no PickUpID. Each prefab
                // must carry one somewhere on that chain.
                pickUpId = instance.GetComponentInParent<PickUpID>();
            }

            pickUpId.Id = instanceIds[i];

            // Set jump time value
            float minJumpTime = DisplacementTime - DisplacementTimeOffset;
            float maxJumpTime = DisplacementTime + DisplacementTimeOffset;
            // Float Random.Range includes both ends. Example: DisplacementTime 1 with offset 0.25
            // gives a flight time between 0.75 and 1.25 seconds.
            float pickupJumpDuration = Random.Range(minJumpTime, maxJumpTime);

            // Keep track of the longest pickup duration
            if (pickupJumpDuration > longestDuration)
                longestDuration = pickupJumpDuration;

            StartCoroutine(SimulateProjectile(instance, pickupJumpDuration, finalPos[i]));
        }
    }

    private IEnumerator SimulateProjectile(GameObject pickup, float duration, Vector3 finalPos)
    {
        Vector3 spawnAreaPos = transform.position;
        // Flights start 2 units above the spawner, at its x and z.
        Vector3 startPos = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);

        //Set random speed
        float finalVerticalSpeed = Random.Range(VerticalSpeed - VerticalSpeedOffset, VerticalSpeed + VerticalSpeedOffset);

        float elapsedTime = 0f;

        Vector3 newPos = new Vector3();

        while (elapsedTime < duration)
        {
            float deltaX = Mathf.Lerp(startPos.x, finalPos.x, (elapsedTime / duration));
            float deltaZ = Mathf.Lerp(startPos.z, finalPos.z, (elapsedTime / duration));
            // The sine runs from pi/6 to pi, so height above the target starts at half the peak
            // and ends at zero.
            // Example: at t = 0 it is sin(pi/6) = 0.5 times the speed.
            float overShoot = Mathf.Sin(Mathf.Lerp(0f + Mathf.PI / 6f, Mathf.PI, elapsedTime / duration)) * finalVerticalSpeed;
            // Height is the landing height plus a term that falls to zero at the end of the
            // flight. Example: a spawner at y 0 makes startPos.y 2, so the factor is 3. With a
            // speed of 2, the pickup starts 3 above the target. It peaks 6 above when the sine
            // argument reaches pi/2, which is 40% of the way through the flight.
            float deltaY = finalPos.y + (startPos.y + 1f) * overShoot;

            newPos.Set(deltaX, deltaY, deltaZ);

            if (pickup != null)
            {
                pickup.transform.position = newPos;
            }
            else
            {
                // A pickup destroyed mid-flight compares equal to null, so the coroutine ends
                // without touching it further.
                yield break;
            }

            elapsedTime += Time.deltaTime;

            yield return null;
        }

        // No position is set after the loop, so the pickup stays where the last frame placed it,
        // close to finalPos.
        if (pickup != null)
        {
            pickup.GetComponent<SphereCollider>().enabled = true;
        }
    }
}
