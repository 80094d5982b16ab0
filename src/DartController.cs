/*
 * Places a dart from the player's position, launches it at a target with a sound and an animated
 * move and scale, and triggers a wobble animation once its flight time runs out. Start fetches the
 * AnimationHelper, MouseToPosition and AudioManager references, so MoveDart, ShootDart and
 * ResetDart need it to have run first. ShootDart starts the flight timer and Update counts it
 * down. ResetDart cancels the animation and restores the timer and scale.
 */
using UnityEngine;

public class DartController : MonoBehaviour
{
    private AudioManager audioManager;

    private MouseToPosition mouseToPosition;

    private AnimationHelper animationHelper;

    [SerializeField]
    private float maxAirTime;
    private float airTime;
    private bool dartFlying;


    public void MoveDart(Vector2 playerPosition)
    {
        // The multiplication is per component: the percentage vector is scaled by 1.5 and shifted
        // by (5.5, -4), so (0, 0) maps to (5.5, -4).
        Vector3 cursorPoint = mouseToPosition.GetVectorPercent(playerPosition) * new Vector2(1.5f, 1.5f) + new Vector2(5.5f, -4);
        transform.position = new Vector3(cursorPoint.x, cursorPoint.y, -1);
    }

    public void ShootDart(Vector3 target)
    {
        audioManager.PlaySound("woosh");
        animationHelper.PositionEnd = target;
        animationHelper.StartMoving();
        animationHelper.StartScaling();
        dartFlying = true;
    }

    public void ResetDart()
    {
        airTime = maxAirTime;
        dartFlying = false;
        animationHelper.CancelCurrentAnimation();
        animationHelper.ScaleStart = new Vector3(1.5f, 1.5f, 1);
        transform.localScale = new Vector3(1.5f, 1.5f, 1);
    }

    // Start is called before the first frame update
    void Start()
    {
        animationHelper = GetComponent<AnimationHelper>();
        mouseToPosition = GetComponent<MouseToPosition>();
        audioManager = AudioManager.Instance;
        dartFlying = false;
        airTime = maxAirTime;
    }

    // Update is called once per frame
    void Update()
    {
        if(dartFlying) airTime -= Time.deltaTime;

        // The timer only drops while a dart is flying, so this fires once, maxAirTime after a
        // shot, unless ResetDart restarts it first.
        if(airTime < 0)
        {
            dartFlying = false;
            airTime = maxAirTime;
            animationHelper.TriggerAnimation("dartWobble");
        }
    }
}
