/*
 * Queues achievement alerts and shows them one at a time. Awake maps each serialized holder's
 * UiEvents value to its animation object. ShowAchievement receives
 * AchievementTracker.AchievementCompleted between Start and OnDestroy, appends the alert to the
 * queue, and starts the display coroutine only when nothing else is waiting. The coroutine fills
 * in localized text, places a reward model under the view, keeps the Achievement animation active
 * for the given duration, then removes its entry, destroys the model and starts the next alert.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
    [SerializeField]
    private List<AnimationHolder> animHolders;

    public  List<AnimationHolder>           AnimHolders       => animHolders;
    public  Dictionary<UiEvents, GameObject> AnimationHolders => animationHolders;

    private Dictionary<UiEvents, GameObject> animationHolders;

    [SerializeField]
    private AchievementAlertView     achievementView;

    [SerializeField]
    private AchievementsConfig achivementConfig;

    private List<(AchievementId id, float duration)> achievementsAlerts;

    public void Awake()
    {
        achievementsAlerts = new List<(AchievementId id, float duration)>();
        animationHolders   = new Dictionary<UiEvents, GameObject>();
        foreach (var holder in AnimHolders)
        {
            // Add throws on a repeated key, so every holder needs its own UiEvents value.
            animationHolders.Add(holder.events, holder.animation);
        }
    }

    private void Start()
    {
        AchievementTracker.AchievementCompleted += ShowAchievement;
    }

    private void OnDestroy()
    {
        AchievementTracker.AchievementCompleted -= ShowAchievement;
    }

    [Button("Show Achievement")]
    public void ShowAchievement(AchievementId id, float duration)
    {
        achievementsAlerts.Add((id, duration));
        // A later alert only waits here; the coroutine that is already running starts it when the
        // current alert ends.
        if (achievementsAlerts.Count > 1) return;

        StartCoroutine(ActivateAchievement(id, duration));
    }

    private IEnumerator ActivateAchievement(AchievementId id, float duration)
    {
        var     achievement = achivementConfig.Achievements.FirstOrDefault(ach => ach.Id == id);

        // The lookup key is "Txt_" plus the id's enum name, for example Txt_FinishFirst.
        achievementView.AchievementReqText.text = Services.GetTranslationByID(Services.LocalizationTab.Achievements,"Txt_"+achievement.Id.ToString());

        GameObject rewardSkin;
        // DeviceSpecific uses the iOS skin on iPhone players and the Android skin on every other
        // platform, the editor included.
        if (achievement.RewardOption == RewardOption.DeviceSpecific)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                rewardSkin = achievement.IosSkin;
            }
            else
            {
                rewardSkin = achievement.AndroidSkin;
            }
        }
        else
        {
            rewardSkin = achievement.RewardSkin;
        }
        
        var go        = Instantiate(rewardSkin,achievementView.AchievementModel.transform, false);
        go.transform.localPosition = new Vector3(0, 0, 0);
        
        // The indexer throws KeyNotFoundException unless some holder registered
        // UiEvents.Achievement.
        animationHolders[UiEvents.Achievement].SetActive(true);
        yield return new WaitForSeconds(duration);
        animationHolders[UiEvents.Achievement].SetActive(false);
        // Remove drops the first equal tuple, which is the head being shown. An identical
        // duplicate stays queued for its own turn.
        achievementsAlerts.Remove((id, duration));
        Destroy(go);
        if (achievementsAlerts.Count > 0)
            StartCoroutine(ActivateAchievement(achievementsAlerts[0].id, achievementsAlerts[0].duration));
    }
}
