using UnityEngine;
using UnityEngine.UI;

public class SmoothDeltaSlider : MonoBehaviour
{
    [Header("Animation")]
    [SerializeField]
    private AnimationCurve slidingCurve = default;
    private float total;
    private float delta;
    /// <summary>
    /// -1 means the slider is idle.
    /// </summary>
    private float animationTime = -1;

    private Slider slider;


    public void SetValue(float newTotal)
    {
        // Changes are measured against the last settled total, so several updates during one
        // animation merge into one delta.
        delta = newTotal - total;
        if (delta != 0)
        {
            animationTime = 0;
            UpdateHandlePosition();
        }
        else
        {
            animationTime = -1;
        }
    }

    public void SkipAnimation()
    {
        animationTime = -1;
        // The pending delta is committed at once and the handle jumps to the final value.
        ApplyDeltaToTotal();
        slider.value = total;
    }

    // Start is called before the first frame update
    void Start()
    {
        slider = GetComponent<Slider>();
        total = slider.value;
    }

    // Update is called once per frame
    void Update()
    {
        if(animationTime >= 0)
        {
            animationTime += Time.deltaTime;
            UpdateHandlePosition();

            if(animationTime >= slidingCurve[slidingCurve.length-1].time)
            {
                animationTime = -1;
                ApplyDeltaToTotal();
            }
        }
    }

    private void UpdateHandlePosition()
    {
        // The animated handle is kept within the slider's range.
        slider.value = Mathf.Clamp(total + (slidingCurve.Evaluate(animationTime) * delta), slider.minValue, slider.maxValue);
    }

    private void ApplyDeltaToTotal()
    {
        total += delta;
        delta = 0;
    }
}
