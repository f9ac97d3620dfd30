/*
 * Drives a networked bonus boat that heads for waypoints and turns away from nearby players. Start
 * picks one of three characters at random and shows only that boat and image. It also wires the
 * avoidance sphere's triggers to maintain playersToAvoid and detaches the info display.
 * GetClosestWaypoint sets the first target and starts Movement, a coroutine that only rotates the
 * boat. SimulateOwner moves the boat forward each Bolt tick and picks the nearest player to flee
 * from. Both act only when the entity is not controlled.
 */
using Bolt;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

public class BonusBoatBehavior : EntityEventListener<IBonusBoatState>
{
    [SerializeField] CharacterController controller;
    [SerializeField] float speed;

    [SerializeField] BonusBoats boats = null;

    [SerializeField] GameObject infoDisplay;

    [SerializeField] int score;

    private BonusCharacter chosenCharacter;
    private List<PlayerBehavior> playersToAvoid;
    private GameObject playerToAvoid;
    [SerializeField] SphereCollider avoidanceSphere;

    public WaypointsNode CurrentNode { get; set; }
    public int Score { get => score; }
    public GameObject InfoDisplay { get => infoDisplay; }

    void Start()
    {
        // Integer Random.Range excludes 3, so the value is 0, 1 or 2, cast to BonusCharacter.
        chosenCharacter = (BonusCharacter)Random.Range(0, 3);

        boats.BrodyBoat.SetActive(chosenCharacter == BonusCharacter.Brody);
        boats.BrodyImage.gameObject.SetActive(chosenCharacter == BonusCharacter.Brody);

        boats.HooperBoat.SetActive(chosenCharacter == BonusCharacter.Hooper);
        boats.HooperImage.gameObject.SetActive(chosenCharacter == BonusCharacter.Hooper);

        boats.QuintBoat.SetActive(chosenCharacter == BonusCharacter.Quint);
        boats.QuintImage.gameObject.SetActive(chosenCharacter == BonusCharacter.Quint);

        playersToAvoid = new List<PlayerBehavior>();
        // Only triggers on avoidanceSphere feed the list, so its radius sets how close a player
        // must come before the boat flees.
        avoidanceSphere.OnTriggerEnterAsObservable().Subscribe(TargetIn);
        avoidanceSphere.OnTriggerExitAsObservable().Subscribe(TargetOut);

        //Spawn the info display in scene so that it doesnt rotate weird//
        infoDisplay.transform.parent = null;
        // Without a parent, the display keeps its fixed 45-degree tilt instead of turning with the
        // boat. It then has to be destroyed separately, which OnDestroy does.
        SceneManager.MoveGameObjectToScene(infoDisplay.gameObject, SceneManager.GetActiveScene());
        infoDisplay.transform.eulerAngles = new Vector3(45, 0, 0);
    }

    public void TargetIn(Collider other)
    {
        PlayerBehavior playerToAdd;
        // Only colliders whose GameObject is a key in GameLogic.currentPlayers count; other
        // objects are ignored. The Contains check keeps each player in the list once.
        GameLogic.currentPlayers.TryGetValue(other.gameObject, out playerToAdd);

        if (playerToAdd != null)
        {
            if (!playersToAvoid.Contains(playerToAdd))
            {
                playersToAvoid.Add(playerToAdd);
            }
        }
    }

    private void OnDestroy()
    {
        Destroy(InfoDisplay);
    }

    public void TargetOut(Collider other)
    {
        PlayerBehavior playerToRemove;
        GameLogic.currentPlayers.TryGetValue(other.gameObject, out playerToRemove);

        if (playerToRemove != null)
        {
            if (playersToAvoid.Contains(playerToRemove))
            {
                playersToAvoid.Remove(playerToRemove);
            }

            // The flee target is cleared only when nobody is left. Otherwise SimulateOwner
            // replaces it on its next run.
            if (playersToAvoid.Count < 1)
            {
                playerToAvoid = null;
            }
        }
    }

    public void GetClosestWaypoint(List<GameObject> waypoints)
    {
        // Binds the Bolt state's transform to this transform so that its movement is replicated.
        state.SetTransforms(state.Transform, transform);
        // Ordering by squared distance finds the same nearest waypoint without a square root. An
        // empty list leaves CurrentNode null, so Movement does no steering.
        var obj = waypoints.OrderBy(t => (t.transform.position - gameObject.transform.position).sqrMagnitude).FirstOrDefault();
        CurrentNode = obj?.GetComponent<WaypointsNode>();

        StartMovement();
    }

    public override void SimulateOwner()
    {
        if (!entity.isControlled)
        {
            // Moves a fixed distance per Bolt frame along the current facing; steering is left to
            // Movement. Example: speed 5 with a 1/60 s frame moves about 0.083 units per tick.
            controller.Move(transform.forward * BoltNetwork.frameDeltaTime * speed);
            // Pins the boat to height 0 after each move.
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);

            if (playersToAvoid.Count > 0)
            {
                playerToAvoid = playersToAvoid.OrderBy(b => (b.transform.position - transform.position).sqrMagnitude).FirstOrDefault()?.gameObject;
            }
        }
    }

    /// <summary>
    /// Starts the movement from node to node
    /// </summary>
    public void StartMovement()
    {
        if (!entity.isControlled)
        {
            StartCoroutine(Movement());
        }
    }

    /// <summary>
    /// Main movement coroutine, once started will change the forward direction towards the next node by delta time
    /// </summary>
    /// <returns>waits for delta time</returns>
    public IEnumerator Movement()
    {
        while (true)
        {
            if (CurrentNode != null)
            {
                Vector3 newPos = new Vector3(CurrentNode.transform.position.x, 0, CurrentNode.transform.position.z);
                Vector3 newDir = newPos - transform.position;

                // A player in range overrides the waypoint, and the boat points directly away from
                // them.
                if (playerToAvoid != null)
                {
                    //Invert the direction so that it runs from the player//
                    newDir = transform.position - playerToAvoid.transform.position;
                }

                // newDir stays fixed for the whole turn, so the boat finishes turning before it
                // re-aims. Each frame covers 4×deltaTime of the remaining rotation, about 7% at 60
                // fps, until the boat is within 10 degrees.
                while (Vector3.Angle(transform.forward, newDir) > 10f)
                {
                    transform.rotation = Quaternion.Slerp(Quaternion.LookRotation(transform.forward), Quaternion.LookRotation(newDir),
                        4f * Time.deltaTime);
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
