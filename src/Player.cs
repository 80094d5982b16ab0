/*
 * Costs the submarine game a life when the player's trigger touches an object tagged Obstacle,
 * using the 2D callback for non-XYZ axis types and the 3D callback for XYZ, so only one physics
 * path counts in each mode.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Handle game over
        if (SubmarineGameManager.Instance != null && SubmarineGameManager.Instance.AxisType
            != AxisType.XYZ)
        {
            if (other.tag == "Obstacle")
            {
                SubmarineGameManager.Instance.LoseLife();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Handle game over
        if (SubmarineGameManager.Instance != null && SubmarineGameManager.Instance.AxisType
            == AxisType.XYZ)
        {
            if (other.tag == "Obstacle")
            {
                SubmarineGameManager.Instance.LoseLife();
            }
        }
    }
}
