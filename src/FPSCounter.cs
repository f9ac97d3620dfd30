/*
 * Shows frames per second in a TextMeshPro label. The color follows the current frame's rate,
 * while the number is the average over a ring buffer of the last sampleCount frame times.
 */
using CALDEZO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class FPSCounter : MonoBehaviour
{
    private TextMeshProUGUI label;
    private float[] lastFrameTimes;

    private int index;

    public int sampleCount = 60;

    void Awake()
    {
        lastFrameTimes = new float[sampleCount];
        label = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        var fps = 1f / Time.deltaTime;

        if (fps > 60)
            label.color = Color.green;
        else if (fps > 30)
            label.color = Color.yellow;
        else
            label.color = Color.red;

        label.text = GetAverageFps().ToString("#");
    }

    private float GetAverageFps()
    {
        lastFrameTimes[index] = Time.deltaTime;
        index++;
        if (index >= lastFrameTimes.Length)
            index = 0;

        // Averaging the times and then inverting weights slow frames properly: samples of 0.01 s
        // and 0.03 s average 0.02 s, which gives 50 fps rather than 66.7.
        return 1f / (lastFrameTimes.Sum() / lastFrameTimes.Length);
    }
}
