/*
 * Drives one wandering human on the navigation mesh. Update starts a coroutine that idles for a
 * random time, then tries random points until one yields a path and switches the walk animation
 * on. The isInCoRoutine flag keeps at most one such cycle running, and the next frame after a
 * cycle starts another. StartFalling stops the agent and hands each frame to a drop of the given
 * mesh until it lands. StartHovering only freezes the animator, which landing turns back on. Start
 * must run before StartFalling, because Start fetches the agent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

[SelectionBase]
public class HumanMovement : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Minimum waiting time between each issued movement.")]
    private float waitingTimeMin = 3f;

    [SerializeField]
    [Tooltip("Maximum waiting time between each issued movement.")]
    private float waitingTimeMax = 10f;

    [SerializeField]
    [Tooltip("Animator for human animations")]
    private Animator humanAnimator;

    private NavMeshAgent navMeshAgent;
    private NavMeshPath path;
    private System.Random random;
    private bool isInCoRoutine;
    private Vector3 target;
    private bool isValidPath;

    private float fallingSpeed = 4f;
    private GameObject fallingMesh;

    public bool IsFalling { get; set; }

    public void StartFalling(GameObject mesh)
    {
        fallingMesh = mesh;
        navMeshAgent.isStopped = true;
        IsFalling = true;
    }

    public void StartHovering()
    {
        humanAnimator.enabled = false;
    }

    // Start is called before the first frame update
    private void Start()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        // Seeding with the instance ID gives each human its own sequence of wait times.
        random = new System.Random(GetInstanceID());
        path = new NavMeshPath();

        // Playback speed varies by up to 10% either way, so humans do not animate in step.
        humanAnimator.speed = UnityEngine.Random.Range(0.9f, 1.1f);
    }

    // Update is called once per frame
    private void Update()
    {
        if (IsFalling)
        {
            FallToGround();
            return;
        }

        if (isInCoRoutine == false)
        {
            StartCoroutine(DoSomething());
        }
    }

    private Vector3 GetNewRandomPosition()
    {
        // Integer Range excludes the upper bound, so X and Z are whole numbers from -100 to 99,
        // while height stays at the human's current Y.
        float posZ = UnityEngine.Random.Range(-100, 100);
        float posX = UnityEngine.Random.Range(-100, 100);
        return new Vector3(posX, transform.position.y, posZ);
    }

    private IEnumerator DoSomething()
    {
        isInCoRoutine = true;

        if (humanAnimator != null)
        {
            humanAnimator.SetBool("isWalking", false);
        }

        float random01 = (float)random.NextDouble();
        float range = waitingTimeMax - waitingTimeMin;
        // Maps a 0–1 draw onto the min–max span: with 3 and 10 and a draw of 0.5, the wait is 3 +
        // 7 × 0.5 = 6.5 seconds.
        float waitTime = waitingTimeMin + (range * random01);
        yield return new WaitForSeconds(waitTime);

        GetNewPath();

        isValidPath = navMeshAgent.CalculatePath(target, path);
        // Points off the mesh give no path, so a new point is tried every 0.01 seconds; GetNewPath
        // has already sent the agent toward each tried point.
        while (isValidPath == false)
        {
            yield return new WaitForSeconds(0.01f);
            GetNewPath();
            isValidPath = navMeshAgent.CalculatePath(target, path);
        }

        if (humanAnimator != null)
        {
            humanAnimator.SetBool("isWalking", true);
        }

        isInCoRoutine = false;
    }

    private void GetNewPath()
    {
        target = GetNewRandomPosition();
        navMeshAgent.SetDestination(target);
    }

    private void FallToGround()
    {
        // Moves the mesh down in local space at fallingSpeed units per second, about 0.067 units
        // per frame at 60 frames per second.
        Vector3 newPosition = fallingMesh.transform.localPosition + Vector3.down * fallingSpeed * Time.deltaTime;
        fallingMesh.transform.localPosition = newPosition;

        // Once below local Y 0, the root moves to the landed mesh's world position and the mesh
        // resets to the root's origin, so the human stays where it landed.
        if (newPosition.y < 0)
        {
            fallingMesh.transform.localPosition = new Vector3(newPosition.x, 0, newPosition.z);
            transform.position = fallingMesh.transform.position;
            fallingMesh.transform.localPosition = new Vector3(0, 0, 0);

            IsFalling = false;
            navMeshAgent.isStopped = false;
            humanAnimator.enabled = true;
        }
    }
}
