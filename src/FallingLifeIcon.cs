/*
 * Throws a UI life icon along a falling, spinning arc and destroys it once it drops below -1500.
 * Unscaled time is used, so it keeps moving when the time scale is zero. Awake picks left or right
 * at random.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class FallingLifeIcon : MonoBehaviour
{
    private float speedHorizontal = 100;
    private float speedVertical = 350;

    private float rotationSpeed = -70;
   
    private float gravity = -1000;

    private int fallDespawnHeight = -1500;

    private void Update()
    {
        // Gravity is added to the speed before moving. Starting at 350 upward, the icon peaks
        // after 0.35 seconds.
        speedVertical += gravity * Time.unscaledDeltaTime;

        float moveHorizontal = speedHorizontal * Time.unscaledDeltaTime;
        float moveVertical = speedVertical * Time.unscaledDeltaTime;
        float deltaRot = rotationSpeed * Time.unscaledDeltaTime;

        this.transform.position += new Vector3(moveHorizontal, moveVertical, 0);
        // The spin builds on the current Z angle, so it accumulates every frame.
        this.transform.rotation = Quaternion.Euler(0, 0, deltaRot + this.transform.eulerAngles.z);

        if (this.transform.position.y < fallDespawnHeight)
        {
            Destroy(this.gameObject);
        }
    }

    private void Awake()
    {
        if (Random.Range(0f, 1f) < 0.5f)
        {
            speedHorizontal *= -1f;
            rotationSpeed *= -1f;
        }
    }
}
