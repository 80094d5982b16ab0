/*
 * Loops one car along a NavMesh route: the agent drives from StartPoint to EndPoint, the body
 * turns to face its velocity, the first child MeshRenderer is hidden within 0.05 of the goal, and
 * on arrival the agent is warped back to start and sent off again.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class CarMovement : MonoBehaviour
{
    Vector3 startPoint;
    Vector3 endPoint;

    NavMeshAgent navMeshAgent;
    MeshRenderer meshRen;

    public Vector3 EndPoint { get => endPoint; set => endPoint = value; }
    public Vector3 StartPoint { get => startPoint; set => startPoint = value; }

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.speed = UnityEngine.Random.Range(0.75f, 0.82f);
        navMeshAgent.updateRotation = false;
        meshRen = gameObject.GetComponentsInChildren<MeshRenderer>()[0];
    }

    void Update()
    {
        if (navMeshAgent.remainingDistance >= 0.05f)
        {
            meshRen.enabled = true;
        }
        else
        {
            meshRen.enabled = false;
        }
        
        
        if (navMeshAgent.velocity.sqrMagnitude > Mathf.Epsilon)
        {
            transform.rotation = Quaternion.LookRotation(navMeshAgent.velocity.normalized);
        }

        if (!navMeshAgent.pathPending)
        {
            if (navMeshAgent.remainingDistance < 0.05f)
            {
                // Clearing the path before Warp and then setting destination again restarts the
                // same trip endlessly.
                navMeshAgent.ResetPath();
                navMeshAgent.Warp(startPoint);
                navMeshAgent.destination = endPoint;
                
            }
        }
    }

}
