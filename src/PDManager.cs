/*
 * Abstract MonoBehaviour that subclasses implement to send positions, volume and mute state.
 */
using UnityEngine;

public abstract class PDManager : MonoBehaviour
{
    public abstract void SendPosition(Address address, Vector3 position, Vector3 referenceSize, AxisType axisType);

    public abstract void SendVolume(float volume);

    public abstract void MuteSound(bool isMuted);
}
