/*
 * Plays a movement particle system while the parent object moves, comparing the parent's position
 * with last frame's. A burst of 15 is added when it was not emitting.
 */
using UnityEngine;

public class SubmarineMoveParticleSystemController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem moveParSys;

    private Vector3 currentSubPos;

    void Start()
    {
        currentSubPos = this.transform.parent.position;

        moveParSys.Stop(true);
    }

    void Update()
    {
        if (currentSubPos != this.transform.parent.position)
        {
            if (!moveParSys.isEmitting)
            {
                moveParSys.Emit(15);
            }
            moveParSys.Play();
        }
        else
        {
            // StopEmitting lets particles already alive finish instead of clearing them.
            moveParSys.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
        currentSubPos = this.transform.parent.position;
    }
}
