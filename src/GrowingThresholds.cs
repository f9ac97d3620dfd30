/*
 * An Odin-serialized asset holding boat and shark growth tables plus base scores. Each GrowInfo or
 * SharkGrowInfo entry pairs a score threshold with size, maximum speed and damage or health. The
 * inspector button generateBulletSpeeds fills boat bullet speeds as an evenly spaced series.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu(fileName = "GrowingThresholds", menuName = "Configs/Growing")]
public class GrowingThresholds : SerializedScriptableObject
{
  [SerializeField]
  private List<GrowInfo> boatGrowth;

  [SerializeField]
  private List<SharkGrowInfo> sharkGrowth;

  [SerializeField]
  private float firstBulletSpeed;

  [SerializeField]
  private float bulletSpeedIncrement;

  [SerializeField]
  private int baseBoatScore;

  [SerializeField]
  private int baseSharkScore;

  public int BaseBoatScore => baseBoatScore;

  public int BaseSharkScore => baseSharkScore;

  public List<GrowInfo> BoatGrowth => boatGrowth;

  public List<SharkGrowInfo> SharkGrowth => sharkGrowth;


  [Button]
  public void generateBulletSpeeds()
  {
    // For example, a start of 10 and an increment of 2 over three entries give 10, 12 and 14,
    // leaving the field at 16.
    foreach (var info in boatGrowth)
    {
      info.bulletSpeed = firstBulletSpeed;
      firstBulletSpeed += bulletSpeedIncrement;
    }

    // This restores the start value from the first entry, so pressing the button again gives the
    // same speeds; an empty boatGrowth throws here.
    firstBulletSpeed = boatGrowth[0].bulletSpeed;
  }
}

[System.Serializable]
public class GrowInfo
{
  [SerializeField]
  private int           score;
  [SerializeField]
  private int           damage;
  [SerializeField]
  private float         size;
  /// <summary>
  /// Public so that generateBulletSpeeds can write it.
  /// </summary>
  [OdinSerialize]
  public  float         bulletSpeed;
  [SerializeField]
  private float         maxSpeed;

  public int   Score    => score;
  public float Size     => size;
  public int   Damage   => damage;
  public float MaxSpeed => maxSpeed;
}


[System.Serializable]
public class SharkGrowInfo
{
  [SerializeField]
  private int   score;
  [SerializeField]
  private float size;
  [SerializeField]
  private int   health;
  [SerializeField]
  private float maxSpeed;

  public int   Score    => score;
  public float Size     => size;
  public int   Health   => health;
  public float MaxSpeed => maxSpeed;
}
