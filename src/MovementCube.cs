/*
 * Moves the player cube along three input axes each physics step while the game is playing, and
 * keeps it inside a box of ±2.9 units.
 */
using UnityEngine;

public class MovementCube : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private GameObject player;
    [SerializeField] private IngameMenuManager menu;
    [SerializeField] private bool movementAllowed = true;
    private Mode2Manager3D mode2Manager3D;

    private void Start() {
        mode2Manager3D = gameObject.GetComponent<Mode2Manager3D>();
    }

    private void FixedUpdate()
    {
        if (movementAllowed && menu.IsGamePlaying())
        {
            // Movement freezes during a replay when a 3D manager is on the same object; without
            // one, replays don't stop movement.
            if (mode2Manager3D == null || !mode2Manager3D.IsReplayRunning)
            {
            float horizontal = hInput.GetAxisRaw("Horizontal") * Time.deltaTime * speed;
            float vertical = hInput.GetAxisRaw("Vertical") * Time.deltaTime * speed;
            float depth = hInput.GetAxisRaw("Depth") * Time.deltaTime * speed;
            // Half the x scale pulls the limit inward, so scale 1 stops at ±2.4. Only movement
            // further outward is zeroed, so the cube can still move back.
            float extents = player.transform.localScale.x/2;

            // if blocked from moving:
            if (player.transform.position.x >= 2.9-extents && horizontal > 0 || player.transform.position.x <= -2.9+extents && horizontal < 0)
            {
                horizontal = 0;
            }
            if (player.transform.position.y >= 2.9-extents && vertical > 0 || player.transform.position.y <= -2.9+extents && vertical < 0)
            {
                vertical = 0;
            }
            if (player.transform.position.z >= 2.9-extents && depth > 0 || player.transform.position.z <= -2.9+extents && depth < 0)
            {
                depth = 0;
            }

            player.transform.Translate((Vector3.right * horizontal) + (Vector3.up * vertical) + (Vector3.forward * depth));
        }
        }
    }
}
