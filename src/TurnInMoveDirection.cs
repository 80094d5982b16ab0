using UnityEngine;

[RequireComponent(typeof(Light))]
public class TurnInMoveDirection : MonoBehaviour
{
    Vector3 previousPos = Vector3.zero;

    void Start()
    {
        previousPos = this.transform.position;
    }

    void Update()
    {
        Vector3 newPos = this.transform.position;

        // Without movement the direction vector would be zero and LookRotation has no facing to
        // use, so the rotation is kept.
        if (newPos == previousPos)
            return;
        // Make the object face its direction of movement. Quaternion.LookRotation takes a vector of where the object is facing. 
        this.transform.rotation = Quaternion.LookRotation(newPos - previousPos);
        // Save the position for the next update.
        previousPos = newPos;
    }
}
