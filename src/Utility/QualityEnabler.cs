using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Will enable the children of this GameObject according to the quality set in GraphicsSettingsMenu and the given quality presets.
    /// </summary>
    public class QualityEnabler : MonoBehaviour
    {
        /// <summary>
        /// The int value of each entry is compared with the quality level index, so the order must
        /// match the project's quality levels.
        /// </summary>
        private enum QualityPreset
        {
            VeryLow, Low, Medium, High, VeryHigh, Ultra
        }

        [SerializeField]
        [Tooltip("Minimum quality at which this GameObject will be active.")]
        private QualityPreset minQuality = QualityPreset.VeryLow;
        [SerializeField]
        [Tooltip("Maximum quality at which this GameObject will be active.")]
        private QualityPreset maxQuality = QualityPreset.Ultra;

        /// <summary>
        /// Adds event listener, which shows or hides elements at game graphic startup or a change.
        /// </summary>
        void Awake()
        {
            // Applies the current level at once, then again whenever the graphics settings change.
            GraphicsSettingsMenu.OnUpdateGraphicsSettings += UpdateChildren;
            UpdateChildren();
        }

        /// <summary>
        /// Removes event listener at the destruction of gameObject.
        /// </summary>
        void OnDestroy()
        {
            GraphicsSettingsMenu.OnUpdateGraphicsSettings -= UpdateChildren;
        }

        /// <summary>
        /// Will check if the children of this gameObject should be set active.
        /// </summary>
        void UpdateChildren()
        {
            int qualityLevel = QualitySettings.GetQualityLevel();
            // Both bounds are inclusive. If minQuality is above maxQuality, no level activates the
            // children.
            bool setActive = (int)minQuality <= qualityLevel && (int)maxQuality >= qualityLevel;
            // Only direct children are toggled; this GameObject itself is never deactivated here.
            foreach (Transform child in this.transform)
            {
                child.gameObject.SetActive(setActive);
            }
        }
    }
}
