/*
 * Drives a charge bar whose images fill only up to fillLimit, with amounts given in percent of
 * that limit. ResetFill sets the starting level and the boat or shark look. AddPoints raises
 * progressFill at once, and MainGradualFill lets mainFill catch up. Reaching the limit calls
 * OnFillComplete, which pins every fill at the limit and starts a colour pulse. SetTarget makes
 * the panel trail a Transform each frame, and HideSlider and ShowSlider switch it off and on
 * through colours and icon activity.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
public class ActionSliderPanel : MonoBehaviour
{
    [Title("Settings")]
    public float fillLimit = 0.25f;

    public Image backgroundFill;
    public Image progressFill;
    public Image mainFill;

    [Title("Colors")]
    public Color backgroundColor = Color.black;
    public Color progressColor = Color.green;
    public Color boatColor = Color.blue;
    public Color sharkColor = Color.red;
    public Color completePingColor = Color.yellow;
    public Color completePongColor = Color.yellow;

    public TextMeshProUGUI doubleTapImg;
    public TextMeshProUGUI dashImg;
    public TextMeshProUGUI superShotImg;

    private bool isShark;
    [Title("Calls")]
    private float zOffset;

    private Transform target;

    private Coroutine mainFillRoutine;
    private Coroutine pulseRoutine;

    private void Start()
    {
        progressFill.color = progressColor;
        mainFill.color = boatColor;

        // A missing super-shot icon only skips this step; the fill colours are already set.
        if(null == superShotImg)
        {
            return;
        }
        superShotImg.gameObject.SetActive(true);
    }

    [Button("Reset")]
    public void ResetFill(bool isShark, float toAmount)
    {
        backgroundFill.fillAmount = fillLimit;
        // Percent is scaled to the limit: toAmount 50 with fillLimit 0.25 gives 0.125.
        progressFill.fillAmount = fillLimit * (toAmount / 100);
        mainFill.fillAmount = fillLimit * (toAmount / 100);

        // Stored before the colour helpers run, since they read the field to choose which icon to
        // show.
        this.isShark = isShark;

        if(isShark == true)
        {
            SetSharkColors();
        }
        else
        {
            SetBoatColors();
        }

        if (mainFill.fillAmount >= fillLimit)
        {
            OnFillComplete();
        }
        // Runs after the completion check, so the double-tap icon ends hidden even when the reset
        // amount is full.
        doubleTapImg.gameObject.SetActive(false);
    }

    [Button("Add Points")]
    public void AddPoints(float amount)
    {
        // Only the progress image jumps, for example 20 points at limit 0.25 add 0.05;
        // OnFillComplete pulls it back to the limit once it reaches it.
        progressFill.fillAmount += fillLimit * (amount / 100);
        // Restarting the catch-up routine leaves a single one moving mainFill toward the latest
        // target.
        if (mainFillRoutine != null)
        {
            StopCoroutine(mainFillRoutine);
        }
        mainFillRoutine = StartCoroutine(MainGradualFill());

        if (progressFill.fillAmount >= fillLimit)
        {
            OnFillComplete();
        }
    }

    IEnumerator MainGradualFill()
    {
        // Fill units per second, so closing a 0.05 gap takes about half a second.
        float speed = .1f;
        while (mainFill.fillAmount < progressFill.fillAmount)
        {
            mainFill.fillAmount += Time.deltaTime * speed;
            yield return null;
        }
        mainFill.fillAmount = progressFill.fillAmount;
    }

    public void OffsetAndScale()
    {
        // Each call grows the background scale by 0.1 on every axis, while the offset stays 5.5.
        zOffset = 5.5f;
        backgroundFill.rectTransform.localScale = new Vector3(
            backgroundFill.rectTransform.localScale.x + .1f,
            backgroundFill.rectTransform.localScale.y + .1f,
            backgroundFill.rectTransform.localScale.z + .1f);
    }

    private void SetSharkColors()
    {
        mainFill.color = sharkColor;
        // Both helpers show the dash icon for sharks and the super-shot icon for boats; they
        // differ only in mainFill's colour.
        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    private void SetBoatColors()
    {
        mainFill.color = boatColor;
        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    [Button("Trigger Fill Complete")]
    public void OnFillComplete()
    {
        backgroundFill.fillAmount = fillLimit;
        progressFill.fillAmount = fillLimit;
        mainFill.fillAmount = fillLimit;
        mainFill.color = completePingColor;
        doubleTapImg.gameObject.SetActive(true);

        // The pulse ends by itself once the fill drops below the limit or HideSlider clears the
        // background; a pulse still running is stopped first, so only one runs.
        if (pulseRoutine != null)
        {
            StopCoroutine(pulseRoutine);
        }
        pulseRoutine = StartCoroutine(PingPongCompleteColors());
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        StartCoroutine(FollowTarget());
    }

    public void HideSlider()
    {
        // Clearing the background colour also ends any running pulse, whose loop checks it.
        backgroundFill.color = Color.clear;
        progressFill.color = Color.clear;
        mainFill.color = Color.clear;
        doubleTapImg.gameObject.SetActive(false);
        dashImg.gameObject.SetActive(false);
        superShotImg.gameObject.SetActive(false);
    }

    public void ShowSlider()
    {
        // Background colour is restored before the completion check, so a restarted pulse does not
        // meet a clear background and stop at once.
        backgroundFill.color = backgroundColor;
        progressFill.color = progressColor;
        mainFill.color = isShark ? sharkColor : boatColor;

        if (mainFill.fillAmount >= fillLimit)
        {
            OnFillComplete();
        }

        dashImg.gameObject.SetActive(isShark);
        superShotImg.gameObject.SetActive(!isShark);
    }

    IEnumerator FollowTarget()
    {  
        while (target != null)
        {
            // Height is pinned to 0, and the panel sits zOffset behind the target on z.
            this.transform.position = new Vector3(target.position.x, 0f, target.position.z - zOffset);
            yield return null;
        }
    }

    IEnumerator PingPongCompleteColors()
    {
        float percent = 0f;
        bool isPinging = true;

        while(mainFill.fillAmount >= fillLimit && backgroundFill.color != Color.clear)
        {
            if(isPinging == true)
            {
                // percent moves by one per second, so one sweep between the two colours takes
                // about a second.
                percent += Time.deltaTime;
            }
            else
            {
                percent -= Time.deltaTime;
            }
            // Lerp clamps percent, so a slight overshoot past 0 or 1 holds the end colour for that
            // frame.
            mainFill.color = Color.Lerp(completePingColor, completePongColor, percent);

            yield return null;
            if (percent >= 1f && isPinging == true)
            {
                isPinging = false;
            }
            else if (percent <= 0f && isPinging == false)
            {
                isPinging = true;
            }
        }
    }



}
