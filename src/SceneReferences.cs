using UnityEngine;

/// <summary>
/// The scene objects the match code reaches through GameLogic.sceneRefs; Match hands it over in Awake.
/// </summary>
public class SceneReferences : MonoBehaviour
{
    // Music and sounds
    public AudioSource MusicHumans;
    public AudioSource MusicJaws;
    public AudioSource MusicJawsProx;
    public AudioSource BecomeJaws;

    // Scene
    public Match Match;
    public GameObject Lobby;
    public MoodChanger MoodLight;
    public FollowCam FollowCam;
    public SpawnCenter GameStartCenter;
    public GameObject BonusBoatWaypoints;
    public PickUpContainerConfig PrefabContainer;

    // UI
    public MatchUI MatchCanvas;
    public OnscreenJoyStick JoyStick;
    public UIGuidingArrow OffScreenPointer;
    public DialogPanel DialogPanel;
}
