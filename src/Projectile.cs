/*
 * Start reads the owner's boat level to set damage and speed from the growth table; Update then
 * moves the projectile forward until it is destroyed five seconds later.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float speed;
    public BoltEntity owner;
    public bool isSkillBullet;
    public int damage;

    public Radar radar;

    public GameObject onHitVFX;

    PlayerBehavior pb;
    public void Start()
    {
        pb = owner.GetComponent<PlayerBehavior>();
        damage = SetBulletDamage(isSkillBullet ? damage : pb.growingData.BoatGrowth[pb.state.PlayerInfo.BoatLevel].Damage);
        if (isSkillBullet) Debug.Log($"<color=red>DAMAGE: {damage} </color>");
        speed = pb.growingData.BoatGrowth[pb.state.PlayerInfo.BoatLevel].bulletSpeed;
        Destroy(gameObject, 5);
    }

    int SetBulletDamage(int dmg)
    {
        if (isSkillBullet) Debug.Log($"Calc info: Base Dmg {dmg} CurrLevel {pb.state.PlayerInfo.BoatLevel + 1}");
        // Skill bullets multiply their set damage by one-based level: base 10 at BoatLevel 2 gives
        // 10 × 3 = 30.
        return isSkillBullet ? dmg * (pb.state.PlayerInfo.BoatLevel + 1) : dmg;
    }

    public void Update()
    {
        // Moves along local forward scaled by the frame's delta, so speed is in units per second.
        transform.Translate(0, 0, speed * Time.deltaTime);
    }
}
