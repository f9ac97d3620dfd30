/*
 * Component holding references to three boat GameObjects for a shipwreck.
 */
using UnityEngine;

public class ShipWreck : MonoBehaviour 
{
	public GameObject baseBoat;
	public GameObject secondBoat;
	public GameObject thirdBoat;

}
