using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's sensor: a trigger sphere on its own child of the player that keeps what is in range.
/// It finds the enemy shark (a shark player or the shark target) for the boat to shoot at, and the
/// nearest swimmer or boat a bot steers for. Evolved boats (evo 2 and 3) see further.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class Radar : MonoBehaviour
{
    [HideInInspector] public Transform enemyShark;
    [HideInInspector] public int evo = 1;
    [SerializeField] private float range = 80f;

    private readonly List<Collider> inRange = new List<Collider>();
    private readonly Collider[] found = new Collider[64];
    private PlayerBehavior owner;
    private SphereCollider sensor;
    private float ratio = 1f;
    private float displacement;

    private void Awake()
    {
        owner = GetComponentInParent<PlayerBehavior>();
        sensor = GetComponent<SphereCollider>();
        sensor.isTrigger = true;
    }

    private void Update()
    {
        sensor.radius = range * evo;
        inRange.RemoveAll(c => c == null);
        enemyShark = owner.state == null || owner.state.PlayerInfo.IsShark ? null : FindShark();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!inRange.Contains(other) && other.transform.root != transform.root)
            inRange.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        inRange.Remove(other);
    }

    /// <summary>
    /// Takes stock again of everything in range, e.g. after a respawn while the sensor was off.
    /// </summary>
    public void CheckEntitiesInBounds()
    {
        inRange.Clear();
        int count = Physics.OverlapSphereNonAlloc(transform.position, range * evo, found);
        for (int i = 0; i < count; i++)
            OnTriggerEnter(found[i]);
    }

    /// <summary>
    /// A bot heads for its target on a ratio of its decisions (0 to 1, else it roams), and aims at a
    /// point up to displacement units off it.
    /// </summary>
    public void SetBotDifficulty(float ratio, float displacement)
    {
        this.ratio = ratio;
        this.displacement = displacement;
    }

    /// <summary>
    /// The nearest boat for a shark, the nearest swimmer for a boat; false when the bot misses its
    /// chance or nothing is in range.
    /// </summary>
    public bool TryGetBotTarget(bool asShark, out Vector3 target)
    {
        target = Vector3.zero;
        if (Random.value > ratio) return false;

        var positions = asShark
            ? Live().Select(c => c.GetComponentInParent<PlayerBehavior>())
                .Where(p => p != null && p != owner && !p.state.PlayerInfo.IsShark && !p.state.PlayerInfo.IsDisabled)
                .Select(p => p.transform.position)
            : Live().Select(c => c.GetComponentInParent<PickUpID>())
                .Where(p => p != null && p.Id != null && GameLogic.pickUpsInScene.ContainsKey(p.Id))
                .Select(p => p.transform.position);

        var nearest = positions.OrderBy(p => (p - transform.position).sqrMagnitude).ToList();
        if (nearest.Count == 0) return false;

        var miss = Random.insideUnitCircle * displacement;
        target = nearest[0] + new Vector3(miss.x, 0, miss.y);
        return true;
    }

    private Transform FindShark()
    {
        foreach (var c in Live())
        {
            var player = c.GetComponentInParent<PlayerBehavior>();
            if (player != null && player.state.PlayerInfo.IsShark && !player.state.PlayerInfo.IsDisabled)
                return player.transform;
            var target = c.GetComponentInParent<SharkTargetBehavior>();
            if (target != null)
                return target.transform;
        }
        return null;
    }

    /// <summary>
    /// Other radars only tell that a sensor overlaps, not that their player is in range.
    /// </summary>
    private IEnumerable<Collider> Live()
    {
        return inRange.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy && c.GetComponent<Radar>() == null);
    }
}
