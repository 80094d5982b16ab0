/*
 * Shows the submarine's state by swapping the fourth material slot of its MeshRenderer for each
 * notification event. Checkpoint and lost-life events start a timed material that blocks every
 * other change. Once materialChangeWaitingTime has passed, Update reverts the slot to the stop
 * material. Start must run before ChangeMaterial, which writes into the array cached there.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SubmarineNotification : MonoBehaviour
{
    [SerializeField]
    private Material materialStop;
    [SerializeField]
    private Material materialDrive;
    [SerializeField]
    private Material materialReachCheckpoint;
    [SerializeField]
    private Material materialReachLevelEnd;
    [SerializeField]
    private float materialChangeWaitingTime = 2;

    private bool currentlyUsingTimedMaterial = false;
    private float timeCounterMaterialChange = 0;

    MeshRenderer meshRendererSubmarine;
    /// <summary>
    /// Edited and assigned back as a whole, since changing an element of the array returned by
    /// materials does not update the renderer.
    /// </summary>
    Material[] matArray;

    public void ChangeMaterial(SubmarineNoficationEvent actionIndicator)
    {
        // Events arriving while a timed material shows are dropped, not queued.
        if (currentlyUsingTimedMaterial)
        {
            return;
        }
        switch (actionIndicator)
        {
            case SubmarineNoficationEvent.NotMoving:
                // The renderer needs at least four materials, or this index is out of range.
                matArray[3] = materialStop;
                break;
            case SubmarineNoficationEvent.Moving:
                matArray[3] = materialDrive;
                break;
            case SubmarineNoficationEvent.ReachedCheckpoint:
                matArray[3] = materialReachCheckpoint;

                currentlyUsingTimedMaterial = true;
                timeCounterMaterialChange = 0;
                break;
            // A lost life shows the level-end material for the timed period.
            case SubmarineNoficationEvent.LostLife:
                matArray[3] = materialReachLevelEnd;
                currentlyUsingTimedMaterial = true;
                timeCounterMaterialChange = 0;
                break;
            // Lights on shows the drive material without starting a timer.
            case SubmarineNoficationEvent.LightsOn:
                matArray[3] = materialDrive;
                break;
        }

        meshRendererSubmarine.materials = matArray;
    }

    void Start()
    {
        meshRendererSubmarine = GetComponent<MeshRenderer>();
        matArray = meshRendererSubmarine.materials;
    }

    void Update()
    {
        if (currentlyUsingTimedMaterial)
        {
            timeCounterMaterialChange += Time.deltaTime;
            // After the wait, the timed flag is cleared first, because ChangeMaterial returns early
            // while it is set.
            if (timeCounterMaterialChange > materialChangeWaitingTime)
            {
                currentlyUsingTimedMaterial = false;
                ChangeMaterial(SubmarineNoficationEvent.NotMoving);
            }
        }
    }
}
