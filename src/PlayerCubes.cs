using UnityEngine;

public class PlayerCubes : MonoBehaviour
{
    private Mode2Manager3D mode2Manager;
    private void Start()
    {
        mode2Manager = Mode2Manager3D.Instance;
    }

    private void OnTriggerStay(Collider other)
    {
        // The own parent is skipped, so only grid cells get marked. Marking pauses during the
        // replay, so the result colour stays.
        if (other.transform != transform.parent && mode2Manager.IsReplayRunning == false)  // every Cube is a child of Parent
        {
            mode2Manager.ChangeCubeMaterial(other.gameObject, 0);
        }
    }
    /// <summary>
    /// Get latest Trigger object -> Own cube appears two times.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        // Leaving resets a cell to material 1, and OnTriggerStay marks any still-occupied cell
        // again.
        if (other.transform != transform.parent)  // every Cube is a child of Parent
        {
            mode2Manager.ChangeCubeMaterial(other.gameObject, 1);
        }
    }
}
