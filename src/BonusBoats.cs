/*
 * Groups the three bonus boats, each a GameObject with its Image, as a serializable block a Unity
 * component can show in its inspector; the getters only read the assigned fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class BonusBoats
{
    [SerializeField]
    GameObject brodyBoat;
    [SerializeField]
    Image brodyImage;
    [SerializeField]
    GameObject hooperBoat;
    [SerializeField]
    Image hooperImage;
    [SerializeField]
    GameObject quintBoat;
    [SerializeField]
    Image quintImage;
    public GameObject BrodyBoat { get => brodyBoat; }
    public Image BrodyImage { get => brodyImage; }
    public GameObject HooperBoat { get => hooperBoat; }
    public Image HooperImage { get => hooperImage; }
    public GameObject QuintBoat { get => quintBoat; }
    public Image QuintImage { get => quintImage; }
}
