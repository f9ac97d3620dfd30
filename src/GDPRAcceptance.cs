/*
 * Stores GDPR acceptance in a static flag shared by all instances.
 */
using UnityEngine;

public class GDPRAcceptance : MonoBehaviour
{
    public static bool Accepted;

    public void AcceptedGDPR()
    {
        Accepted = true;
    }
}
