/*
 * Fades a set of lights on and off. Each frame a brightness value moves by deltaTime toward the
 * current state, clamped to the active curve's last key time. That curve's value then scales every
 * light's intensity as captured in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubmarineLights : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private Light[] lightsToControl;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve lightCurveOn;
    [SerializeField]
    private AnimationCurve lightCurveOff;

    /// <summary>
    /// Filled in the same order as lightsToControl, so the two line up by index.
    /// </summary>
    private List<float> lightsInitialIntensities = new List<float>();
    public bool IsOn { get; set; }

    private float brightness = 0;

    private void Start()
    {
        for (int i = 0; i < lightsToControl.Length; i++)
        {
            lightsInitialIntensities.Add(lightsToControl[i].intensity);
        }
    }

    private void Update()
    {
        // Rising stops at 1 or at the on curve's last key time, whichever is lower.
        if (IsOn && brightness < 1)
        {
            brightness = Mathf.Clamp(brightness + Time.deltaTime, 0, lightCurveOn[lightCurveOn.length - 1].time);
        }
        else if (!IsOn && brightness > 0)
        {
            brightness = Mathf.Clamp(brightness - Time.deltaTime, 0, lightCurveOff[lightCurveOff.length - 1].time);
        }

        // As brightness falls, the off curve is read from the current time back toward 0.
        float currentMultiplier = IsOn ? lightCurveOn.Evaluate(brightness) : lightCurveOff.Evaluate(brightness);
        for (int i = 0; i < lightsToControl.Length; i++)
        {
            lightsToControl[i].intensity = lightsInitialIntensities[i] * currentMultiplier;
        }
    }
}
