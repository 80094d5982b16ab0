/*
 * Shows newly unlocked achievements in a popup that stays opaque for two seconds, fades linearly
 * over the next four, then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UnlockAchievementsPopup : MonoBehaviour
{
    [SerializeField]
    [FormerlySerializedAs("PopupContent")]
    private GameObject popupContent;

    [SerializeField]
    private ShowAchievementsMenu achievementsMenu;
    
    private Image[] images;
    private TMPro.TextMeshProUGUI[] texts;
    private float timeAlreadyOnDisplay = 0f;
    private float maxTimeOnDisplay = 6f;
    
    public void AddUnlockedAchievementInPopup(int achievementNumber)
    {
        this.achievementsMenu.InstantiateAchievementById(achievementNumber, this.popupContent.transform, null);
        // Collected again after each added achievement, so the fade covers every entry placed in
        // the popup so far.
        images = popupContent.GetComponentsInChildren<Image>();
        texts = popupContent.GetComponentsInChildren<TMPro.TextMeshProUGUI>();
    }

    void Update()
    {
        if (this.timeAlreadyOnDisplay < this.maxTimeOnDisplay)
        {
            // Unscaled time keeps the fade running even when the game's time scale is zero.
            this.timeAlreadyOnDisplay += Time.unscaledDeltaTime;
            float fadeOut;
            // At 4 seconds, fadeOut = (4-2)/(6-2) = 0.5, so every image and text is drawn at alpha
            // 0.5.
            if (this.timeAlreadyOnDisplay >= 2)
                fadeOut = (this.timeAlreadyOnDisplay - 2) / (this.maxTimeOnDisplay - 2);
            else
                fadeOut = 0;

            foreach (var image in images)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 1-fadeOut);
            }

            foreach (var text in texts)
            {
                text.color = new Color(text.color.r, text.color.g, text.color.b, 1-fadeOut);
            }
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
