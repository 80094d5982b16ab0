using System;
using UnityEngine;

/// <summary>
/// Background at the start that checks that the first checkpoint lies inside it.
/// </summary>
public class StartBackground : Background
{
    // Whether the first checkpoint was detected inside the background.
    private bool nextCheckPoint;

    // Whether any collider has been detected yet.
    private bool started;

    /// <summary>
    /// Called every frame while a collider is inside the background.
    /// </summary>
    /// <param name="collision">The detected collider.</param>
    private void OnTriggerStay(Collider collision)
    {
        started = true;
        var obstacleCheckpoint = collision.gameObject.GetComponent<Trackable>();
        if (obstacleCheckpoint != null)
        {
            // Checkpoint 0 is the first one, so the start area must contain it.
            if (obstacleCheckpoint.Number == 0)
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
        if (obstacleCheckpoint != null)
        {
            if (obstacleCheckpoint.Number == 0)
            {
                nextCheckPoint = true;
            }
        }
    }

    private void LateUpdate()
    {
        // Unlike CheckpointBackground, this throws whatever the adaptivity setting is.
        if (started && !nextCheckPoint)
        {
            throw new Exception("Next checkpoint out of range: spawn");
        }
    }
}
