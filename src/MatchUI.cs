/*
 * Drives the in-match HUD and the end-of-match screen. Awake builds a lookup from UiEvents to
 * GameObjects out of the serialized holder list, and the public Start, BecomeJaws and AddPlayer
 * methods show, hide or spawn those objects, mostly through coroutines. The end screen also has an
 * XP panel whose sliders span the gap between the nearest experience-achievement thresholds.
 * UpdateRewardedAdUI sets that range and starts LerpXPSlider, which animates toward current
 * experience and calls back into UpdateRewardedAdUI whenever a threshold is crossed. A successful
 * rewarded ad, or the button press in the Windows editor, shows the bonus, refreshes the panel and
 * passes the reward to progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using I2.Loc;

public class MatchUI : SerializedMonoBehaviour
{
    [SerializeField]
    private LeaderBoardView leaderboardPanel;
    [SerializeField]
    private TextMeshProUGUI timerText;
    [SerializeField]
    private TextMeshProUGUI startTimerText;
    [SerializeField]
    private TextMeshProUGUI respawnTimer;
    [SerializeField]
    private GameObject toastCanvas;
    [SerializeField]
    private ActionButton action;
    [SerializeField]
    private GameObject blood;

    [SerializeField]
    private GameConfig config;
    [SerializeField]
    private RewardedAdReferences rewardedAdReferences;

    [SerializeField]
    private List<AnimationHolder> animHolders;

    public GameObject finishEntry;

    /// <summary>
    /// Filled once in Awake from animHolders. A duplicate events value makes Add throw, and looking
    /// up a UiEvents value that has no holder throws KeyNotFoundException.
    /// </summary>
    private Dictionary<UiEvents, GameObject> animationHolders;
    /// <summary>
    /// Bounds of the current XP range. CalcXPValues rewrites them and LerpXPSlider reads them after
    /// its delay; because this is a struct field, its members are updated in place.
    /// </summary>
    private ExperienceValues xpValues;
    /// <summary>
    /// The running slider animation, kept so that a later UpdateRewardedAdUI call can stop it
    /// before starting another one.
    /// </summary>
    private Coroutine lerpRoutine;

    public LeaderBoardView LeaderboardPanel => leaderboardPanel;
    public TextMeshProUGUI TimerText => timerText;
    public TextMeshProUGUI StartTimerText => startTimerText;
    public TextMeshProUGUI RespawnTimer => respawnTimer;
    public GameObject ToastCanvas => toastCanvas;
    public ActionButton ActionButton => action;
    public GameObject Blood => blood;
    public List<AnimationHolder> AnimHolders => animHolders;
    public RewardedAdReferences RewardedAdReferences => rewardedAdReferences;
    public Dictionary<UiEvents, GameObject> AnimationHolders => animationHolders;

    /// <summary>
    /// Shows the holder for events. With a positive duration it hides the holder again after that
    /// many seconds; otherwise the holder stays on.
    /// </summary>
    IEnumerator ActivateAnimation(UiEvents events, float duration)
    {
        animationHolders[events].SetActive(true);
        if (duration > 0)
        {
            yield return new WaitForSeconds(duration);
            animationHolders[events].SetActive(false);
        }
    }

    public void Awake()
    {
        xpValues = new ExperienceValues();

        this.animationHolders = new Dictionary<UiEvents, GameObject>();

        foreach (var holder in AnimHolders)
        {
            animationHolders.Add(holder.events, holder.animation);
        }

        // The multiplier label shows the configured value prefixed with x, so a multiplier of 2
        // reads x2.
        rewardedAdReferences.showAdButton.onClick.AddListener(ShowEndGameRewardedAd);
        rewardedAdReferences.scoreMultText.text = $"x{config.gameData.Progression.rewardedScoreMult}";
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so ad callbacks stop reaching this object
        // once it is destroyed.
        Service.Ads.RewardedVideoAdWatchedSuccessfully += OnRewardedAdWatchedSuccessfully;
    }

    private void OnDestroy()
    {
        Service.Ads.RewardedVideoAdWatchedSuccessfully -= OnRewardedAdWatchedSuccessfully;
    }

    /// <summary>
    /// Writes the uppercased name followed by the localized suffix into the first child's text,
    /// tints it with the player's color, and shows it for 1.5 seconds.
    /// </summary>
    IEnumerator ActivateBecomeJaws(string playerName, Color playerColor)
    {
        var anims = animationHolders[UiEvents.NewJaws];
        anims.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = playerName.ToUpper() + " " + ScriptLocalization.Match.Txt_HasBecomeJaws;
        anims.transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = playerColor;
        anims.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        anims.SetActive(false);
    }

    public void StartScoreUp(float duration, int score)
    {
        StartCoroutine(ScoreUp(duration, score));
    }

    public void StarKillShot(float duration, int score)
    {
        StartCoroutine(KillShot(duration, score));
    }

    public void BecomeJaws(string playerName, Color playerColor)
    {
        StartCoroutine(ActivateBecomeJaws(playerName, playerColor));
    }

    public void StartAnimation(UiEvents events, float duration = 0f)
    {
        StartCoroutine(ActivateAnimation(events, duration));
    }

    /// <summary>
    /// Each call adds one row under the FinishLeaderBoard holder, so rows appear in call order; the
    /// indicator marks the local player's row.
    /// </summary>
    public void AddPlayer(string name, int score, int exp, Color color, bool myPlayer)
    {
        var go = UnityEngine.Object.Instantiate(finishEntry, animationHolders[UiEvents.FinishLeaderBoard].transform);
        LeaderboardEntry entry = go.GetComponent<LeaderboardEntry>();
        entry.PlayerName.text = name;
        entry.PlayerName.color = color;
        entry.PlayerScore.text = score.ToString();
        entry.PlayerScore.color = color;
        entry.ExpReward.text = exp.ToString();

        entry.PlayerIndicator.SetActive(myPlayer);
    }

    //Rewarded ad code
    public void UpdateRewardedAdUI(bool updateRewardSlider = true, bool wentOver = false, int oldXP = 0)
    {
        int currExp;

        // When wentOver is true, oldXP (the threshold just reached) is used instead of stored
        // experience, so the new range starts at that threshold with zero progress.
        if (wentOver)
        {
            currExp = oldXP;
        }
        else
        {
            currExp = Service.Progress.Experience.Value;
        }

        CalcXPValues(currExp);

        rewardedAdReferences.prevXP.text = xpValues.prevXP.ToString();
        // A nextXP of 0 means no threshold lies above current XP, so the label shows the localized
        // max text and the next-reward text is hidden.
        rewardedAdReferences.nextXP.text = xpValues.nextXP != 0 ? xpValues.nextXP.ToString() : Services.GetTranslationByID(Services.LocalizationTab.Match, "Txt_Max");

        if (xpValues.nextXP == 0)
        {
            rewardedAdReferences.nextRewardText.SetActive(false);
        }

        // Example: thresholds 100 and 250 with 160 XP give delta 150 and prog 60, so the slider
        // fills to 0.4.
        float delta = xpValues.Delta();
        float prog = xpValues.Prog(currExp);

        rewardedAdReferences.xpSlider.value = prog / delta;

        // If updateRewardSlider is false and wentOver is true, the reward slider is reset to
        // empty; if both are false it keeps its current value.
        if (updateRewardSlider)
        {
            rewardedAdReferences.rewardSlider.value = prog / delta;
        }
        else if (!updateRewardSlider && wentOver)
        {
            rewardedAdReferences.rewardSlider.value = 0f;
        }

        List<Achievement> allAchievements = Service.AchievementTracker.AchieveConfig.GetExpAchievements();
        // Looks up the achievement sitting exactly at the next threshold, whose skin is then shown
        // as the upcoming reward.
        Achievement newReward = allAchievements.FirstOrDefault(ach => ach.Amount == xpValues.nextXP);

        // Stops any earlier animation so that only the newest one drives the sliders.
        if (lerpRoutine != null)
        {
            StopCoroutine(lerpRoutine);
        }

        // The delay is 1 second after a threshold rollover or when the reward slider is not
        // updated, and 2.5 seconds otherwise.
        float delay = (wentOver || !updateRewardSlider) ? 1f : 2.5f ;

        lerpRoutine = StartCoroutine(LerpXPSlider(updateRewardSlider, delay));

        if (newReward != null)
        {
            // Only one reward model is kept under rewardHolder. LerpXPSlider destroys it on
            // rollover so the next reward can be placed.
            if (rewardedAdReferences.rewardHolder.transform.childCount == 0)
            {
                GameObject go = Instantiate(newReward.RewardSkin);
                go.transform.parent = rewardedAdReferences.rewardHolder;
                go.transform.localPosition = Vector3.zero;

                // The scale depends on whether the reward's text form contains "shark".
                if (newReward.Reward.ToString().Contains("shark"))
                {
                    go.transform.localScale = new Vector3(85, 85, 85);
                }
                else
                {
                    go.transform.localScale = new Vector3(8, 8, 8);
                }
            }
        }
    }

    /// <summary>
    /// Relies on the list being in ascending Amount order. It keeps the last threshold at or below
    /// currXP as prev and stops at the first one above it as next. Example: with thresholds 100,
    /// 250 and 500, 300 XP gives prev 250 and next 500; XP past every threshold leaves next at 0.
    /// </summary>
    private void CalcXPValues(int currXP)
    {
        List<Achievement> expAchieves = Service.AchievementTracker.AchieveConfig.GetExpAchievements();

        int prev = 0;
        int next = 0;

        foreach (var ach in expAchieves)
        {
            if (currXP >= ach.Amount)
            {
                prev = ach.Amount;
            }

            if (currXP < ach.Amount)
            {
                next = ach.Amount;
                break;
            }
        }

        xpValues.prevXP = prev;
        xpValues.nextXP = next;
    }

    /// <summary>
    /// After the delay, animates the XP slider from its current value toward current experience
    /// over sliderLerpDuration seconds, and optionally the reward slider toward experience plus the
    /// ad reward, with both targets capped at 1.
    /// </summary>
    public IEnumerator LerpXPSlider(bool updateRewardSlider, float lerpDelay)
    {
        yield return new WaitForSeconds(lerpDelay);

        int currXP = Service.Progress.Experience.Value;
        float currPerc = rewardedAdReferences.xpSlider.value;
        float newPerc = xpValues.Prog(currXP) / xpValues.Delta();
        // The reward slider's target includes the multiply-winnings reward, so it previews the XP
        // the ad would add.
        float newPercWRew = xpValues.Prog(currXP + (int)Service.RewardedAdManager.GetReward(RewardMode.MultiplyWinnings)) / xpValues.Delta();

        if (newPerc >= 1f)
        {
            newPerc = 1f;
        }

        if (newPercWRew >= 1f)
        {
            newPercWRew = 1f;
        }

        float perc = 0;
        float elapsedTime = 0;
        while (elapsedTime < rewardedAdReferences.sliderLerpDuration)
        {
            elapsedTime += Time.deltaTime;
            // perc grows past 1 as frames accumulate, but Mathf.Lerp clamps it, so the final frame
            // lands exactly on the targets.
            perc = elapsedTime / rewardedAdReferences.sliderLerpDuration;

            rewardedAdReferences.xpSlider.value = Mathf.Lerp(currPerc, newPerc, perc);

            if (updateRewardSlider)
            {
                rewardedAdReferences.rewardSlider.value = Mathf.Lerp(currPerc, newPercWRew, perc);
            }

            // A full bar ends the animation early so that the rollover below can run.
            if(rewardedAdReferences.xpSlider.value >= 1f) { break; }

            yield return null;
        }

        // On a full bar, the shown reward model is destroyed and one frame passes so the deferred
        // Destroy leaves rewardHolder empty. The panel is then rebuilt with wentOver for the next
        // range, which repeats for each further threshold crossed.
        if (rewardedAdReferences.xpSlider.value >= 1f)
        {
            Destroy(rewardedAdReferences.rewardHolder.GetChild(0).gameObject);
            yield return null;
            UpdateRewardedAdUI(updateRewardSlider, true, xpValues.nextXP);
        }
    }

    private void ShowEndGameRewardedAd()
    {
        // Outside the Windows editor, the ad service shows the ad and success arrives through the
        // event; in the editor, the success handler runs directly.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            Service.Ads.ShowRewardedVideoAd();
        }
        else
        {
            //Editor test code
            OnRewardedAdWatchedSuccessfully();
        }
    }

    /// <summary>
    /// Each call spawns its own copy of the scoreUp holder on the toast canvas showing "+score" and
    /// destroys it after duration seconds, so several toasts can overlap.
    /// </summary>
    IEnumerator ScoreUp(float duration, int score)
    {
        GameObject scoreUp = Instantiate(animationHolders[UiEvents.scoreUp], ToastCanvas.transform);
        if (scoreUp != null)
        {
            scoreUp.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "+" + score;
        }
        yield return new WaitForSeconds(duration);
        Destroy(scoreUp);
    }

    /// <summary>
    /// Works the same way as ScoreUp, but appends the localized kill-shot text after the score.
    /// </summary>
    IEnumerator KillShot(float duration, int score)
    {
        GameObject scoreUp = Instantiate(animationHolders[UiEvents.KillShot], ToastCanvas.transform);
        if (scoreUp != null)
        {
            scoreUp.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "+" + score + ScriptLocalization.Match.Txt_KillShot;
        }
        yield return new WaitForSeconds(duration);
        Destroy(scoreUp);
    }

    private void OnRewardedAdWatchedSuccessfully()
    {
        // The displayed total is the ad reward plus the stored LastSPGained value, which reads 0
        // if the key was never set.
        var prevExpGain = PlayerPrefs.GetInt("LastSPGained");
        rewardedAdReferences.showAdButton.gameObject.SetActive(false);

        rewardedAdReferences.rewardAmount.gameObject.SetActive(true);
        rewardedAdReferences.rewardAmount.text = (Service.RewardedAdManager.GetReward(RewardMode.MultiplyWinnings) + prevExpGain).ToString();

        // The panel is refreshed before the reward goes to UpdateExperienceWithScore. The XP
        // slider therefore starts from the earlier value, and LerpXPSlider reads experience again
        // only after its 1-second delay.
        UpdateRewardedAdUI(false);

        Service.Progress.UpdateExperienceWithScore((int)Service.RewardedAdManager.GetReward(RewardMode.MultiplyWinnings));

        Service.AchievementTracker.UpdateAdAchievements();
    }

    public void ShowContinueButton()
    {
        StartCoroutine(ContinueButtonDelay());
    }

    IEnumerator ContinueButtonDelay()
    {
        // The Continue holder stays on once shown, since StartAnimation is called with no
        // duration.
        yield return new WaitForSeconds(config.gameData.Match.continueDelay);
        StartAnimation(UiEvents.Continue);
    }
}

/// <summary>
/// Delta is the width of the current range, and Prog is how far an XP value lies past its start.
/// Their ratio is the slider fill: prev 100, next 250 and 175 XP give 75 / 150 = 0.5.
/// </summary>
struct ExperienceValues
{
    public int prevXP;
    public int nextXP;

    public float Delta()
    {
        return nextXP - prevXP;
    }

    public float Prog(int currXP)
    {
        return currXP - prevXP;
    }
}

[Serializable]
public class RewardedAdReferences
{
    public Button showAdButton;
    public TextMeshProUGUI scoreMultText;
    public TextMeshProUGUI prevXP;
    public TextMeshProUGUI nextXP;
    public TextMeshProUGUI rewardAmount;
    public Slider xpSlider;
    public Slider rewardSlider;
    public GameObject nextRewardText;
    public Transform rewardHolder;
    public float sliderLerpDuration;
}

[Serializable]
public class AchievementAlertView
{
    [SerializeField]
    private GameObject achievementModel;
    [SerializeField]
    private TextMeshProUGUI achievementReqText;

    public GameObject AchievementModel => achievementModel;
    public TextMeshProUGUI AchievementReqText => achievementReqText;
}

[Serializable]
public class AnimationHolder{
    public UiEvents events;
    public GameObject animation;
}
