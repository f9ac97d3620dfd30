/*
 * Swings the object about local Y between 0 and -rotAmount degrees, zeroing X and Z; with speed 10
 * and rotAmount 30, at 4 seconds the angle is -20.
 */
using UnityEngine;

public class PingPongRotate : MonoBehaviour
{
    [SerializeField]
    private float rotAmount;
    [SerializeField]
    private float speed;

    void Update()
    {
        transform.localEulerAngles = new Vector3(0f, -Mathf.PingPong(Time.time * speed, rotAmount), 0f);
    }
}
