/*
 * Animates score changes from PinataGameManager. Each change shows a signed delta that moves along
 * an animation curve and is then folded into the displayed total when the curve's last key is
 * reached.
 */
using UnityEngine;
using TMPro;

public class PinataScoreText : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private TextMeshProUGUI scoreText;
    [SerializeField]
    private TextMeshProUGUI scoreDeltaText;

    [Header("Delta score color")]
    [SerializeField]
    private Color scoreDeltaColorPositive = Color.green;
    [SerializeField]
    private Color scoreDeltaColorNegative = Color.red;

    [Header("Delta score movement")]
    [SerializeField] private AnimationCurve scoreDeltaCurve = default;
    [SerializeField] private float scoreDeltaOffset = default;
    private float scoreDeltaTimer = -1;

    private int score;
    private int scoreDelta;
    private RectTransform scoreDeltaRectTransform;

    // Start is called before the first frame update
    void Start()
    {
        score = 0;
        // Subscribing in Start relies on the manager's Awake having already set Instance and
        // created the event.
        PinataGameManager.Instance.OnScoreChanged.AddListener(UpdateScore);
        scoreDeltaRectTransform = scoreDeltaText.gameObject.GetComponent<RectTransform>();
    }

    private void UpdateScore(int newScore)
    {
        // The delta is taken against the displayed score, so updates that arrive during an animation
        // merge into one delta.
        scoreDelta = newScore - score;

        if (scoreDelta != 0)
        {
            scoreDeltaText.enabled = true;
            UpdateDeltaTextColor();
            // The format shows gains as +N and losses as -N.
            scoreDeltaText.text = scoreDelta.ToString("+0;-#");
            scoreDeltaTimer = 0;
            UpdateDeltaTextPosition();
        }
        else
        {
            scoreDeltaText.enabled = false;
            scoreDeltaTimer = -1;
        }
    }

    private void Update()
    {
        if(scoreDeltaTimer >= 0)
        {
            scoreDeltaTimer += Time.deltaTime;
            UpdateDeltaTextPosition();

            // The animation length is the time of the curve's last key.
            if (scoreDeltaTimer >= scoreDeltaCurve[scoreDeltaCurve.length - 1].time)
            {
                scoreDeltaTimer = -1;
                ApplyScore();
            }
        }
    }

    private void UpdateDeltaTextPosition()
    {
        // The offset scales the curve value; for example, a curve value of 0.5 with offset 40 puts
        // the text at y 20.
        float scoreDeltaYPosition = scoreDeltaCurve.Evaluate(scoreDeltaTimer) * scoreDeltaOffset;
        scoreDeltaRectTransform.anchoredPosition = new Vector3(0, scoreDeltaYPosition, 0);
    }

    private void ApplyScore()
    {
        // The shown total changes only here, after the delta has finished its movement.
        score += scoreDelta;
        scoreDelta = 0;
        scoreText.text = score.ToString();
        scoreDeltaText.enabled = false;
    }

    private void UpdateDeltaTextColor()
    {
        if (scoreDelta < 0)
        {
            scoreDeltaText.color = scoreDeltaColorNegative;
        }
        else
        {
            scoreDeltaText.color = scoreDeltaColorPositive;
        }
    }
}
