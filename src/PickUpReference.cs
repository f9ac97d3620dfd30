/*
 * Holds a link to a PickUpID for other components to read.
 */
using UnityEngine;

public class PickUpReference : MonoBehaviour
{
    public PickUpID pickUpID;

}
