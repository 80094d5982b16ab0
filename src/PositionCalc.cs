using UnityEngine;

/// <summary>
/// Static helper that maps a position inside a box centred on the origin to per-axis fractions from
/// 0 to 1.
/// </summary>
public class PositionCalc : MonoBehaviour
{
    /// <summary>
    /// This function is used to calculate the relative position of a given position and its reference size and return it as vector
    /// </summary>
    /// <param name="playerPosition">The position to calculate the relative position of</param>
    /// <param name="referenceSize">This vector stands as reference for the player position</param>
    /// <param name="axisType">This parameter is used to set the to-be-ignored axises</param>
    /// <exception cref="System.Exception">Throws exception if the player position has a coordinate value outside of the reference size or the reference size has a coordinate of 0 or lower</exception>
    public static Vector3 GetPositionFromVector(Vector3 playerPosition, Vector3 referenceSize, AxisType axisType = AxisType.XYZ)
    {

        //this switch statement is used to clear the reference size and the player position of the dimensions that should be ignored based on the axisType parameter
        switch (axisType)
        {
            // Ignored axes get position -1 and size 2, so they pass both checks and always come
            // out as (-1 + 1) / 2 = 0.
            case AxisType.Y:
            case AxisType.Z:
            case AxisType.ZY:
                // We don't want care about the x axis so we set it to size 2 (with x as 3 we would divide through zero) and we overwrite the player position for x to make the position inside the reference 
                playerPosition.x = -1;
                // These overrides run before the size check, so an ignored axis may have a zero or
                // negative reference size.
                referenceSize.x = 2f;
                break;
            default: break;
        }
        switch (axisType)
        {
            case AxisType.X:
            case AxisType.Z:
            case AxisType.XZ:
                // We don't want care about the y axis so we set it to size 2 (with y as 3 we would divide through zero) and we overwrite the player position for y to make the position inside the reference
                playerPosition.y = -1f;
                referenceSize.y = 2f;
                break;
            default: break;

        }
        switch (axisType)
        {
            case AxisType.X:
            case AxisType.Y:
            case AxisType.XY:
                // We don't want care about the z axis so we set it to size 2 (with z as 3 we would divide through zero) and we overwrite the player position for z to make the position inside the reference
                playerPosition.z = -1f;
                referenceSize.z = 2f;
                break;
            default: break;

        }

        // player position is less then half the reference size up or down
        if (referenceSize.x <= 0 || referenceSize.y <= 0 || referenceSize.z <= 0) { throw new System.Exception("One coordinate of referenceSize is 0 or below. Only positive sizes are allowed"); }
        // The bounds are inclusive: a coordinate exactly at plus or minus half the size is
        // accepted and maps to 0 or 1.
        if (playerPosition.x < -referenceSize.x / 2d || playerPosition.x > referenceSize.x / 2d
            || playerPosition.y < -referenceSize.y / 2d || playerPosition.y > referenceSize.y / 2d
            || playerPosition.z < -referenceSize.z / 2d || playerPosition.z > referenceSize.z / 2d) { throw new System.Exception("One position value is outside of the reference"); }

        // this vector is used to get the the player position and the reference size on the axis of positive numbers 
        // example: if the reference size is 3 then the reference goes from -1.5 to 1.5 
        // adding the -1.5 would put everything inside to the coordination system from 0 to 3
        Vector3 playerWithOffset = playerPosition + referenceSize / 2;

        // calculate the position 
        Vector3 sizePercent;
        // Example: size 3 and position 0.75 give (0.75 + 1.5) / 3 = 0.75; position -1.5 gives 0.
        sizePercent.x = playerWithOffset.x / referenceSize.x;
        sizePercent.y = playerWithOffset.y / referenceSize.y;
        sizePercent.z = playerWithOffset.z / referenceSize.z;

        // check if the position is in 0 - 1
        if (sizePercent.x < 0d || sizePercent.x > 1f)
        {
            Debug.LogWarning("<color=red>Out of Range</color> x-Position not in 0 - 1");
        }
        if (sizePercent.y < 0d || sizePercent.y > 1f)
        {
            Debug.LogWarning("<color=red>Out of Range</color> y-Position not in 0 - 1");
        }
        if (sizePercent.z < 0d || sizePercent.z > 1f)
        {
            Debug.LogWarning("<color=red>Out of Range</color> z-Position not in 0 - 1");
        }
        return sizePercent;
    }
}
