/*
 * Gives a unit direction that heads for destination while keeping clear of it. It blends the
 * straight line to the point with a sideways direction taken from currentDirection. The blend
 * weights depend on the distance compared with radius.
 */
using UnityEngine;

public class Vector3Extensions
{
    public static Vector3 Orbit(Vector3 source, Vector3 destination, Vector3 currentDirection, float radius)
    {
        Vector3 directionToObstacle = destination - source;
        // The double cross product keeps the part of currentDirection perpendicular to the line to
        // destination, so the sidestep stays on the current side. If they are parallel, world up
        // is used.
        Vector3 perpendicularDirection = Vector3.Cross(Vector3.Cross(directionToObstacle, currentDirection), directionToObstacle);

        if (perpendicularDirection.magnitude < 0.00001f)
        {
            perpendicularDirection = Vector3.up;
        }

        var dist = directionToObstacle.magnitude;

        // When source and destination almost coincide, the result is a random unit direction.
        if (dist < 0.00001f)
        {
            var r = new System.Random();
            return new Vector3((float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1, (float)r.NextDouble() * 2 - 1).normalized;
        }

        var sideWeight = 0f;
        var straightWeight = 0f;
        var scale = 0f;
        // Beyond twice the radius the path goes straight at the destination.
        if (dist > radius * 2)
        {
            straightWeight = 1;
            scale = 1;
        }
        else if (dist > radius)
        {
            // At dist 1.5r, side is 0.5 and straight is 1.0, so the path leans toward the target
            // while veering off.
            sideWeight = 2 - dist / radius;
            straightWeight = dist / radius - 0.5f;
            scale = dist / (2f * radius);
        }
        else
        {
            // Inside the radius the straight weight turns negative below r/2. At 0.25r, side 0.25
            // and straight -0.25 give a path 45 degrees away from the target.
            sideWeight = dist / radius;
            straightWeight = dist / radius - 0.5f;
            scale = dist / (2f * radius);
        }
        Vector3 perp = perpendicularDirection.normalized * sideWeight + directionToObstacle.normalized * straightWeight;
        // scale is always positive here, so after normalizing only the two weights set the
        // direction.
        return (perp * scale * 100).normalized;
    }
}
