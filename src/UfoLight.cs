/*
 * A trigger beam that pulls colliders tagged "HumanCollider" toward the saucer mesh. It swaps its
 * own material while pulling and speeds up the saucer animator. OnTriggerStay records the humans
 * that are less than 1 unit below the saucer, along with that height gap. LateUpdate, which runs
 * after the frame's trigger callbacks, passes the recorded humans to ufoGameManager.CatchHuman and
 * clears the list. numSucking adds each human that enters and subtracts each one caught or
 * leaving; its sign drives the animator speed.
 */
using UnityEngine;
using UnityEngine.AI;

using System.Collections.Generic;

public class UfoLight : MonoBehaviour
{

    [SerializeField]
    private float absorbSpeed = 1f;

    /// <summary>
    /// Rate of change of the animator speed, in speed units per second.
    /// </summary>
    private float rotationAcceleration = 5f;

    /// <summary>
    /// Pairs of a collider and its height gap (saucer y minus human y) gathered during one frame,
    /// with at most one entry per collider.
    /// </summary>
    private List<(Collider, float)> humansCaughtThisFrame = new List<(Collider, float)>();

    [SerializeField]
    private UfoGameManager ufoGameManager = default;

    [SerializeField]
    private Material absorbMaterial = default;

    [SerializeField]
    private GameObject ufoMesh = default;

    private Material originalMaterial = default;

    private MeshRenderer meshRenderer = default;

    [SerializeField]
    private Animator ufoAnimator = default;

    private int numSucking = 0;

    private void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // The renderer's material instance, put back when a human leaves or when catches are
        // handed over.
        originalMaterial = meshRenderer.material;
    }
    private void Update()
    {
        // Speed rises by 5 per second while anything is being pulled and falls otherwise, clamped
        // to 1–10. From 1 it reaches 10 after 1.8 s.
        ufoAnimator.speed = Mathf.Clamp(ufoAnimator.speed + (numSucking > 0 ? 1 : -1)  * Time.deltaTime * rotationAcceleration, 1, 10);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("HumanCollider"))
        {
            numSucking++;
            // The human needs a NavMeshAgent and a HumanMovement in its parents. Its agent is
            // stopped while the beam moves its transform directly.
            other.GetComponentInParent<NavMeshAgent>().isStopped = true;
            meshRenderer.material = absorbMaterial;
            HumanMovement humanMovement = other.GetComponentInParent<HumanMovement>();
            humanMovement.StartHovering();
            humanMovement.IsFalling = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("HumanCollider"))
        {
            bool changedValue = false;
            (Collider first, float dist) toRemove = (null, 0f);
            Vector3 ufoPosition = ufoMesh.gameObject.transform.position;
            Vector3 humanPosition = other.gameObject.transform.position;
            // Moves the human absorbSpeed units per second straight toward the saucer mesh.
            Vector3 diff = (ufoPosition - humanPosition).normalized;
            humanPosition += diff * absorbSpeed * Time.deltaTime;
            other.transform.position = humanPosition;

            // Only humans less than 1 unit below the saucer after this step's move are recorded;
            // the others keep rising.
            if (!(ufoPosition.y - humanPosition.y < 1f))
                return;

            // Drops any earlier entry for the same GameObject, so repeated stay callbacks in one
            // frame keep only the latest gap.
            foreach ((Collider first, float dist) in humansCaughtThisFrame)
            {
                if (other.gameObject == first.gameObject)
                {
                    changedValue = true;
                    toRemove = (first, dist);
                    break;
                }
            }

            if (changedValue)
                humansCaughtThisFrame.Remove(toRemove);

            humansCaughtThisFrame.Add((other, ufoPosition.y - humanPosition.y));
        }
    }

    private void LateUpdate()
    {
        // Any catch restores the material and sets the animator to its top speed of 10.
        if (humansCaughtThisFrame.Count > 0)
        {
            meshRenderer.material = originalMaterial;
            ufoAnimator.speed = 10f;
        }
        (Collider first, float dist) wantedHumanEntry = (null, float.MaxValue);
        bool foundWantedHuman = false;
        foreach ((Collider first, float dist) in humansCaughtThisFrame)
        {
            // The human's root object is the collider's grandparent; it is compared with
            // WantedHuman.
            if (first.gameObject.transform.parent.parent.gameObject == ufoGameManager.WantedHuman)
            {
                wantedHumanEntry = (first, dist);
                foundWantedHuman = true;
                break;
            }
        }
        if (foundWantedHuman)
            humansCaughtThisFrame.Remove(wantedHumanEntry);

        foreach ((Collider first, float dist) in humansCaughtThisFrame)
        {
            // When the wanted human is caught, only humans no farther below the saucer than it are
            // passed on, with the flag set; farther ones are skipped.
            if (foundWantedHuman && dist > wantedHumanEntry.dist)
                continue;
            ufoGameManager.CatchHuman(first.gameObject.transform.parent.parent.gameObject, foundWantedHuman);
            numSucking--;
        }

        // The wanted human is handed over last, with the flag false.
        if (foundWantedHuman)
        {
            ufoGameManager.CatchHuman(wantedHumanEntry.first.gameObject.transform.parent.parent.gameObject, false);
            numSucking--;
        }
        // Cleared so that the next frame holds only new catches.
        humansCaughtThisFrame.Clear();
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("HumanCollider"))
        {
            // Leaving the beam starts the human falling and restores the material, even if other
            // humans are still inside.
            other.GetComponentInParent<HumanMovement>().StartFalling(other.gameObject);
            meshRenderer.material = originalMaterial;
            numSucking--;
        }
    }

}
