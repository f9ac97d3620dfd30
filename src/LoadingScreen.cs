/*
 * Shows a loading image with a random tip, then fades the image out and raises ScreenFadedOut.
 * LoadSequence does the work, and both open methods only start it as a coroutine with a start
 * delay. The sprite is loaded from Resources by ImageName on each run and unloaded once listeners
 * have been notified.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using CALDEZO;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    [SerializeField] private string ImageName;
    [SerializeField] private Image screenHolder;
    
    [SerializeField] private GameObject LoadingGo;
    
    [SerializeField] private string[] tipMessages;
    [SerializeField] private Text currentText;
    private Sprite currentScreen;
    
    public event Action ScreenFadedOut;

    public void OpenLoadingScreen(float delay)
    {
        StartCoroutine(LoadSequence(delay));
    }

    public void OpenLoadingScreenAndLoadScene(string name, float Startdelay, float loadDelay)
    {
        StartCoroutine(LoadSequence(Startdelay));
    }

    public IEnumerator LoadSequence(float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        
        LoadingGo.WithActiveFlag(true);
        screenHolder.gameObject.WithActiveFlag(true);
        // tipMessages must not be empty, because Random.Range(0, 0) returns 0, which is out of
        // range for an empty array.
        currentText.text = tipMessages[UnityEngine.Random.Range(0, tipMessages.Length)];
        currentScreen = CurrentSprite;
        screenHolder.sprite = currentScreen;

        yield return StartCoroutine(FadeoutSequence());
    }

    private Sprite CurrentSprite => Resources.Load<Sprite>(ImageName);

    private IEnumerator FadeoutSequence()
    {
        yield return StartCoroutine(FadeScreen(1f, 0f));

        screenHolder.sprite = null;
        screenHolder.gameObject.WithActiveFlag(false);
        yield return null;

        // Listeners are told one frame after the image is hidden, and the sprite is unloaded only
        // after they return.
        if (ScreenFadedOut != null)
        {
            ScreenFadedOut();
        }

        Resources.UnloadAsset(currentScreen);
        currentScreen = null;
    }

    private IEnumerator FadeScreen(float start, float end)
    {
        float timeElapsed = 0f;

        float tweenSpeed = 0.75f;
         var screenColor = screenHolder.color;
        screenColor.a = start;
        // Alpha follows |start − 0.75·t|, so from 1 it reaches 0 after about 1.33 s; at t = 0.4 s
        // it is 0.7. The loop stops once 0.75·t passes 1.
        while (timeElapsed * tweenSpeed <= 1f)
        {
            timeElapsed += Time.deltaTime;

            screenHolder.color = screenColor;
            screenColor.a = Mathf.Abs(start - timeElapsed * tweenSpeed);
            
            yield return null;
        }
    }
}
