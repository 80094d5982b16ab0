/*
 * Moves the player on the XY plane with the Horizontal and Depth axes while the in-game menu
 * reports play, and keeps the player inside a circle around the world origin.
 */
using UnityEngine;

public class DartPlayerMovement : MonoBehaviour
{
    [SerializeField]
    private float speed;
    [SerializeField]
    private Transform player;
    private IngameMenuManager menuManager;
    void Start()
    {
        menuManager = IngameMenuManager.Instance;
    }

    void Update()
    {
        if (menuManager.IsGamePlaying())
        {
            float moveHorizontal = hInput.GetAxisRaw("Horizontal") * Time.deltaTime * speed;
            float moveVertikal = hInput.GetAxisRaw("Depth") * Time.deltaTime * speed;

            player.transform.Translate(Vector2.right * moveHorizontal + Vector2.up * moveVertikal);

            // Normalizing and scaling by 4.99 moves the player back onto the circle's edge in the
            // same direction from the origin.
            if (Vector3.Distance(player.transform.position, Vector3.zero) > 4.99f)
            {
                player.transform.position = player.transform.position.normalized * 4.99f;
            }
        }
    }
}
