using UnityEngine;

[System.Serializable]
/// <summary>
/// A serializable vector3 value
/// </summary>
public struct SerializableVector3
{
    /// <summary>
    /// Public fields rather than properties, so serializers that only store fields keep all three
    /// components.
    /// </summary>
    public float X;
    public float Y;
    public float Z;

    public SerializableVector3(float rX, float rY, float rZ)
    {
        X = rX;
        Y = rY;
        Z = rZ;
    }

    /// <summary>
    /// Implicit conversion from serializable vector 3 to Unity's Vector3
    /// </summary>
    public static implicit operator Vector3(SerializableVector3 vector)
    {
        // The implicit conversions both ways let this struct stand wherever a Vector3 is expected
        // and be assigned from one directly.
        return new Vector3(vector.X, vector.Y, vector.Z);
    }

    /// <summary>
    /// Implicit conversion from Unity's Vector3 to serializable vector 3
    /// </summary>
    public static implicit operator SerializableVector3(Vector3 vector)
    {
        return new SerializableVector3(vector.x, vector.y, vector.z);
    }

    public override string ToString()
    {
        return string.Format("[{0}, {1}, {2}]", X, Y, Z);
    }
}
