/*
 * Runs a configured UnityEvent after a delay, optionally showing the wait on a slider, a radial
 * image and a text label as a countdown or count-up. InvokeDelayed first records which display
 * components are assigned. If the object is active it starts the DelayExecution coroutine, which
 * updates the displays every frame; if not, it schedules TriggerHandlers directly. The coroutine
 * path counts unscaled time.
 */
using System.Collections;
using UnityEngine;

namespace BreachUI
{
    public class DelayedEvent : MonoBehaviour
    {
        [SerializeField]
        private float delayInSeconds;
        [SerializeField]
        private CountDirection directionToCount;

        [SerializeField]
        private UnityEngine.UI.Slider slider;
        [SerializeField]
        private UnityEngine.UI.Text text;
        [SerializeField]
        private UnityEngine.UI.Image radialImage;

        [SerializeField]
        private UnityEngine.Events.UnityEvent delayedEvents;

        private bool hasSlider;
        private bool hasText;
        private bool hasRadialImage;

        public void InvokeDelayed()
        {
            if(slider != null)
                hasSlider = true;
            if(text != null)
                hasText = true;
            if(radialImage != null)
                hasRadialImage = true;

            // Coroutines cannot start on an inactive GameObject, so a timed Invoke is used
            // instead; it fires the same handlers but skips every display update.
            if(!gameObject.activeInHierarchy)
            {
                Invoke("TriggerHandlers", delayInSeconds);
            }
            else 
            {
                StartCoroutine(DelayExecution());
            }
        }

        private IEnumerator DelayExecution()
        {
            float timeElapsed = 0;
            float timeRemaining = delayInSeconds;

            while (timeElapsed < delayInSeconds)
            {
                timeElapsed += Time.unscaledDeltaTime;
                timeRemaining -= Time.unscaledDeltaTime;

                if(directionToCount == CountDirection.Decending)
                {
                    // The "#" format rounds to a whole number, so 1.8 seconds left shows as 2.
                    if(hasText) 
                        text.text = timeRemaining.ToString("#");

                    // Both bars show a fraction of the delay: with a 3 second delay and 1.2 s
                    // elapsed, descending shows 1.8 / 3 = 0.6 and ascending shows 1.2 / 3 = 0.4.
                    if(hasSlider)
                        slider.value = timeRemaining / delayInSeconds;

                    if(hasRadialImage)
                        radialImage.fillAmount = timeRemaining / delayInSeconds;
                }
                else
                {
                    if(hasText) 
                        text.text = timeElapsed.ToString("#");

                    if(hasSlider)
                        slider.value = timeElapsed / delayInSeconds;

                    if(hasRadialImage)
                        radialImage.fillAmount = timeElapsed / delayInSeconds;
                }

                yield return null;
            }

            TriggerHandlers();
        }

        private void TriggerHandlers()
        {
            delayedEvents.Invoke();
        }
    }
}
