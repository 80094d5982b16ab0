using UnityEngine;
using TMPro;

/// <summary>
/// Represents an integer number displayed via TextMeshPro
/// that will be animated when the number changes.
/// 
/// During animation not the real number but a delta to the real number is displayed. The real
/// real is updated when animation is completed
/// </summary>
public class IntDeltaText : MonoBehaviour
{
    [Header("TextMeshPro References")]
    [SerializeField]
    private TextMeshProUGUI tmp;    // visual representation of the this integer number
    [SerializeField]
    private TextMeshProUGUI tmpDelta;   // visual representation of the current changes to the integer number during animation

    [Header("Delta Color")]
    [SerializeField]
    private Color deltaColorPositive = Color.green;
    [SerializeField]
    private Color deltaColorNegative = Color.red;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curveDelta;
    [SerializeField]
    private Vector2 startPositionDelta;

    private int total;      // real integer number
    private int delta;      // changes from real integer number

    private float timeShownDelta = -1;  // used for animation to determine position of the delta text in animation
                                        // if value < 0 no animation is currently active, else the value represents
                                        // the time since the last change in numbers happened
    private RectTransform rectTransformDelta;

    /// <summary>
    /// Set a new value to the integer number.
    /// Display this new value labeled with (+/-)deltavalue in the delta text.
    ///  
    /// Will start displaying the delta text in an animation (that must last as long as the animation curve declares)
    /// </summary>
    /// <param name="newTotal">The new value that should be displayed in the future (but with delta text first)</param>
    public void SetNumber(int newTotal)
    {
        // A pending animation is finished first, so the new delta is measured against a total
        // that includes it. Example: total 10 with +5 pending, SetNumber(20) shows 15 and +5.
        if (tmpDelta.enabled)
        {
            ApplyDeltaToTotal();
        }
        delta = newTotal - total;
        if(delta != 0)
        {
            tmpDelta.enabled = true;
            UpdateDeltaTextColor();
            // Format "+0;-#" shows an explicit sign, for example +5 or -3.
            tmpDelta.text = delta.ToString("+0;-#");
            timeShownDelta = 0;
            UpdateDeltaTextPosition();
        }
        else
        {
            // No change: hide the delta text and stop the animation clock.
            tmpDelta.enabled = false;    // switch off delta text because there are no changes
            timeShownDelta = -1;
        }
    }

    private void Start()
    {
        tmpDelta.enabled = false;// switch off delta text because there are no changes
        total = 0;      // initial value of integer number is 0
        rectTransformDelta = tmpDelta.gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Advances the animation only while timeShownDelta &gt;= 0.
    /// </summary>
    private void Update()
    {
        if (timeShownDelta >= 0)
        {
            timeShownDelta += Time.unscaledDeltaTime;
            UpdateDeltaTextPosition();

            // animation complete -> apply delta to integer number and display it
            if (timeShownDelta >= curveDelta[curveDelta.length-1].time)
            {
                ApplyDeltaToTotal();
            }
        }
    }

    /// <summary>
    /// Update the position of the delta text according to the speicified animation curve (relative to start position)
    /// </summary>
    private void UpdateDeltaTextPosition()
    {
        // The curve value scales the start offset. A curve going from 1 to 0 moves the text from
        // startPositionDelta back to the anchor.
        Vector3 newPosition = curveDelta.Evaluate(timeShownDelta) * startPositionDelta;
        rectTransformDelta.anchoredPosition = new Vector3(newPosition.x, newPosition.y, 0);
    }

    /// <summary>
    /// Applies the delta values (value changes) to the total value resulting in the new value that will be displayed.
    /// Will also delete the value of the delta and reset the delta text.
    /// </summary>
    private void ApplyDeltaToTotal()
    {
        timeShownDelta = -1;    // stop update method from updating delta text positions
        total += delta;
        delta = 0;
        tmp.text = total.ToString();
        tmpDelta.enabled = false;   // switch off delta text because there are no changes
    }

    /// <summary>
    /// Update the color of the delta text so that it meets its specifications (negative or positive delta)
    /// </summary>
    private void UpdateDeltaTextColor()
    {
        // Zero counts as positive, though SetNumber never shows a zero delta.
        if (delta >= 0)
        {
            tmpDelta.color = deltaColorPositive;
        }
        else
        {
            tmpDelta.color = deltaColorNegative;
        }
    }
}
