using System;
using UnityEngine;

/// <summary>
/// Extended version of Background to place on checkpoints.
/// Checks that the next checkpoint lies inside this background.
/// </summary>
public class CheckpointBackground : Background
{
    // Whether the next checkpoint was detected inside the background.
    private bool nextCheckPoint;

    // A reference to the own checkpoint to check the collision object we detect.
    private Trackable ownCheckpoint;

    // Whether any collider has been detected yet.
    private bool started;

    private void Awake()
    {
        // Assign the ownCheckpoint.
        ownCheckpoint = gameObject.GetComponentInParent<Trackable>();

        // Disable the background gameobject visually.
        gameObject.GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Called every frame while a collider is inside the background.
    /// </summary>
    /// <param name="collision">The detected collider.</param>
    private void OnTriggerStay(Collider collision)
    {
        // Set as soon as any collider stays inside, which starts the check in LateUpdate.
        started = true;
        var obstacleCheckpoint = collision.gameObject.GetComponent<Trackable>();

        if (ownCheckpoint != null && obstacleCheckpoint != null)
        {
            // Only the directly following checkpoint counts, e.g. 3 accepts 4.
            if (!ownCheckpoint.Equals(obstacleCheckpoint) && obstacleCheckpoint.Number == ownCheckpoint.Number + 1)
            {
                nextCheckPoint = true;
            }
        }
    }

    /// <summary>
    /// Called every frame while a collider is inside the background.
    /// </summary>
    /// <param name="collision">The detected collider.</param>
    private void OnTriggerStay2D(Collider2D collision)
    {
        started = true;
        var obstacleCheckpoint = collision.gameObject.GetComponent<Trackable>();

        if (ownCheckpoint != null && obstacleCheckpoint != null)
        {
            if (!ownCheckpoint.Equals(obstacleCheckpoint) && obstacleCheckpoint.Number == ownCheckpoint.Number + 1)
            {
                nextCheckPoint = true;
            }
        }
    }

    /// <summary>
    /// Only throws when adaptivity is disabled. Once set, nextCheckPoint is never reset, so a
    /// successful check holds for the rest of the object's life.
    /// </summary>
    private void LateUpdate()
    {
        if (started && !nextCheckPoint)
        {
            if (!GameManager.Instance.RunDataToLoad.IsAdaptivityEnabled)
            {
                throw new Exception("Next checkpoint out of range: " + ownCheckpoint.Number);
            }
        }
    }
}
