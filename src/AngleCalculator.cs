using UnityEngine;

/// <summary>
/// A utility class for converting and calculating angles used in the games.
/// Accuracy is not required. Up is 0°/360°, right 90° and down 180°.
/// </summary>
public class AngleCalculator : MonoBehaviour
{
    /// <summary>
    /// Converts an angle from any range to a Degree value of 0°-360°.<br/>
    /// E.g. 110114° results to 314°, -30° results to 330°, -540° results to 180°
    /// @note max value (FloatMax?) gets not converted, results in >= 0° || <= 360°
    /// </summary>
    public static float Mod360(float angle)
    {
        // C# % keeps the sign of the dividend, for example -30 % 360 = -30, so negative results
        // get 360 added.
        float mod = angle % 360;
        return mod < 0 ? mod + 360 : mod;
    }

    /// <summary>
    /// Returns whether the two angles overlaps with each other (with a +- tolerance value)
    /// </summary>
    public static bool AreDegreesInToleranceRange(float degreeOne, float degreeTwo, float toleranceDegree)
    {
        // With zero tolerance, double.Epsilon is added, which in float arithmetic still reduces to
        // an exact comparison.
        double epsilon = 0;

        if (toleranceDegree == 0)
        {
            //add EPSILON
            epsilon = double.Epsilon;
        }

        //results should be in degrees; the target has a tolerance; (e.g. 359f)+.1f == 0f
        return CompareDegrees(degreeOne, degreeTwo) <= toleranceDegree + epsilon;
    }

    /// <summary> 
    /// Returns the compared degrees of the degreeOne and degreeTwo in the range from 0°-180°
    /// Example 1: compareDegrees(0f, 270f) = 90f
    /// Example 2: compareDegrees(45f, 300f) = 105f
    /// </summary>
    public static float CompareDegrees(float degreeOne, float degreeTwo)
    {
        // Shortest arc between two angles in 0-360: |0-270| = 270, 180-|270-180| = 90.
        return degreeOne == degreeTwo ? 0 : 180f - Mathf.Abs(Mathf.Abs(degreeOne - degreeTwo) - 180f);
    }

    /// <summary>
    /// Calculates the position with the given angle, relative to the center point.
    /// The distance from the center point to one end of the circle must be passed in radius.
    /// Results are in X+Y plane.
    /// </summary>
    public static Vector3 AngleToPosition2D(Vector3 center, float radius, float angle)
    {
        // Sin for x and cos for y make 0 degrees point up and 90 degrees point right, matching
        // PositionToAngle2D.
        float radAngle = angle * Mathf.Deg2Rad;

        return new Vector3
        {
            x = center.x + radius * Mathf.Sin(radAngle),
            y = center.y + radius * Mathf.Cos(radAngle),
            z = center.z, //lineare position xy-plane
        };
    }

    /// <summary>
    /// Calculates the position with the given angles, relative to the center point.
    /// The distance from the center point to one end of the circle must be passed in radius.
    /// Angle1 is the angle of the XZ-Plane, Angle2 is the angle off from the XZ-Plane.
    /// </summary>
    public static Vector3 AngleToPosition3D(Vector3 center, float radius, float angle1, float angle2)
    {
        // Angle2 is measured from the x axis; angle1 turns around it in the YZ plane.
        float radAngle1 = angle1 * Mathf.Deg2Rad;
        float radAngle2 = angle2 * Mathf.Deg2Rad;

        return new Vector3
        {
            x = center.x + radius * Mathf.Cos(radAngle2),
            y = center.y + radius * Mathf.Sin(radAngle1) * Mathf.Sin(radAngle2),
            z = center.z + radius * Mathf.Cos(radAngle1) * Mathf.Sin(radAngle2),
        };
    }

    /// <summary>
    /// Converts and position in XYZ-space to an angle with Vector3.up as the 0-Degree.
    /// </summary>
    public static float PositionToAngle2D(Vector3 position)
    {
        var unitVector = Vector2.up;
        var distanceVector = new Vector2();
        distanceVector.Set(position.x, position.y);

        // Vector2.Angle is unsigned (0-180), so the side is taken from the sign of x.
        float angle = Vector2.Angle(unitVector, distanceVector);

        //change angle from 180-360
        if (distanceVector.x < 0) angle = 360 - angle;

        return angle;
    }
}
