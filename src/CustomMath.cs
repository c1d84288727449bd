using UnityEngine;

/// <summary>
/// Small vector helpers.
/// </summary>
public static class CustomMath
{
    /// <summary>
    /// The x and z of a 3D point as a 2D point on the ground plane.
    /// </summary>
    public static Vector2 ConvertToXZ(Vector3 point)
    {
        return new Vector2(point.x, point.z);
    }

    /// <summary>
    /// A unit step on the ground plane, with North as +y (world +z) and East as +x.
    /// </summary>
    public static Vector2 DirectionToVector(LookDirection direction)
    {
        switch (direction)
        {
            case LookDirection.North:
                return new Vector2(0f, 1f);
            case LookDirection.East:
                return new Vector2(1f, 0f);
            case LookDirection.South:
                return new Vector2(0f, -1f);
            default:
                return new Vector2(-1f, 0f);
        }
    }

    public static Vector2 MidPoint(Vector2 a, Vector2 b)
    {
        return (a + b) * 0.5f;
    }

    public static Vector3 MidPoint(Vector3 a, Vector3 b)
    {
        return (a + b) * 0.5f;
    }

    /// <summary>
    /// True once something at position, moving along direction, has reached or gone past target,
    /// that is when the target no longer lies ahead. ignoreX and ignoreY leave that axis out of the
    /// test.
    /// </summary>
    public static bool PassedTargetPoint(Vector3 position, Vector3 direction, Vector3 target, bool ignoreX = false, bool ignoreY = false)
    {
        Vector3 toTarget = target - position;
        if (ignoreX)
        {
            toTarget.x = 0f;
            direction.x = 0f;
        }
        if (ignoreY)
        {
            toTarget.y = 0f;
            direction.y = 0f;
        }
        return toTarget.x * direction.x + toTarget.y * direction.y + toTarget.z * direction.z <= 0f;
    }
}
