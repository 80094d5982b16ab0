/*
 * Drives a decorative car back and forth along its forward axis. Each trip runs up to a random
 * maximum between the base distance and the base plus the random part. At the end of a trip the
 * car takes a new mesh and either turns around where it stands or jumps back to where the trip
 * began.
 */
using UnityEngine;

public class ShellGameCar : MonoBehaviour {
    [SerializeField, Tooltip("Max base distance the car will move before turning around.")]
    private float travelDistanceMaxBase = 25f;
    [SerializeField, Tooltip("Random component of the max distance. Gets added on top.")]
    private float travelDistanceMaxRandom = 10f;
    [SerializeField, Tooltip("The car's movement speed.")]
    private float speed = 0.1f;
    [SerializeField, Tooltip("Randomizer for the car mesh.")]
    private MeshRandomizer meshRandomizer;

    private float travelDistanceMax;
    private float travelDistance;
    private Vector3 startPosition;
    private Quaternion startOrientation;
    
    private void Start() {
        startPosition = transform.position;
        startOrientation = transform.rotation;
        RandomizeMaxTravelDistance();
        // A random starting point along the first trip keeps several cars from moving in lockstep.
        travelDistance = Random.Range(0f, travelDistanceMax);
    }

    private void RandomizeMaxTravelDistance() {
        travelDistanceMax = travelDistanceMaxBase + Random.Range(0f, travelDistanceMaxRandom);
    }

    private void Update() {
        travelDistance += speed * Time.deltaTime;
        transform.position = startPosition + transform.forward * travelDistance;

        if (travelDistance >= travelDistanceMax) {
            travelDistance = 0f;
            meshRandomizer.Randomize();
            // With integer bounds Random.Range excludes the upper one, so it returns 0 or 1 and
            // each branch has an even chance.
            if (Random.Range(0, 2) < 1) {
                transform.Rotate(Vector3.up, 180);
                startPosition = transform.position;
            } else {
                transform.position = startPosition;
                // The maximum distance is rerolled only when the current rotation matches the one
                // recorded in Start.
                if (Quaternion.Angle(transform.rotation, startOrientation) == 0f) {
                    RandomizeMaxTravelDistance();
                }
            }
        }
    }

    /// <summary>
    /// The spheres mark the base trip end and the farthest possible trip end, measured from the
    /// current position rather than the trip start.
    /// </summary>
    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.cyan;
        var maxTravelPosition = transform.position + transform.forward * travelDistanceMaxBase;
        var randomMaxTravelPosition = maxTravelPosition + transform.forward * travelDistanceMaxRandom;
        Gizmos.DrawSphere(maxTravelPosition, 5f);
        Gizmos.DrawSphere(randomMaxTravelPosition, 5f);

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, maxTravelPosition);
        Gizmos.DrawLine(maxTravelPosition, randomMaxTravelPosition);
    }
}
