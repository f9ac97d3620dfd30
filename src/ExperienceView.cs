/*
 * Shows the player's experience: the text is set from the current value, then kept in step with
 * later changes until this object is destroyed.
 */
using System;
using CALDEZO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UniRx;
using Sirenix.Serialization;

public class ExperienceView : MonoBehaviour
{
    [OdinSerialize] public RankConfig config;
    [OdinSerialize] public TextMeshProUGUI experienceBarText;
    [OdinSerialize] public Image levelIcon;
    [OdinSerialize] public Slider expSlider;

    void Start()
    {
        experienceBarText.text = Service.Progress.Experience.Value.ToString();
        Service.Progress.Experience.TakeUntilDestroy(this.gameObject).Subscribe(amount =>
        {
            experienceBarText.text = amount.ToString();
        });

        // The rank icon is chosen once from the starting experience and does not follow later
        // changes.
        RankConfig.rank rank = config.GetRank(Service.Progress.Experience.Value);
        levelIcon.sprite = rank.rankIcon;
    }

    public void ActivateLevelUpToast(int newLevel)
    {

    }
}
