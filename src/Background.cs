using UnityEngine;

/// <summary>
/// Handles game over when the player hits a background object.
/// </summary>
public class Background : MonoBehaviour
{
    /// <summary>
    /// Whether this background will trigger gameover. True when the game is playing.
    /// </summary>
    public bool IsActive { get; set; }


    /// <summary>
    /// The renderer is hidden while its collider still acts as a trigger.
    /// </summary>
    private void Awake()
    {
        // Disable the background gameobject visually.
        gameObject.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Makes the player lose when they exit the background trigger in 3D.
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerExit(Collider collision)
    {
        // A life is lost when the player leaves the area, not when they enter it.
        if (IsActive && collision.tag == "Player")
        {
            // The 3D trigger applies only in XYZ mode. The 2D handler covers all other modes, so
            // the two never both fire.
            if (SubmarineGameManager.Instance != null && SubmarineGameManager.Instance.AxisType == AxisType.XYZ)
            {
                SubmarineGameManager.Instance.LoseLife();
            }
        }
    }

    /// <summary>
    /// Makes the player lose when they exit the background trigger in 2D.
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (IsActive && collision.tag == "Player")
        {
            if (SubmarineGameManager.Instance != null && SubmarineGameManager.Instance.AxisType != AxisType.XYZ)
            {
                SubmarineGameManager.Instance.LoseLife();
            }
        }
    }
}
