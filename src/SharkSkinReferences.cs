/*
 * Component that gathers one shark skin's parts (visuals, animation, colliders and bite effect) in
 * one place for other code to read.
 */
using UnityEngine;
using Sirenix.Serialization;

public class SharkSkinReferences : MonoBehaviour
{
	[OdinSerialize]
    public GameObject sharkArrowBase;

    [OdinSerialize]
    public Animator animator;

    [OdinSerialize]
    public TrailRenderer foamTrail;

    [OdinSerialize]
    public ObservableCollider sharkBody;

    [OdinSerialize]
    public ObservableCollider sharkMouth;

    [OdinSerialize]
    public ParticleSystem sharkBiteVFX;
}
